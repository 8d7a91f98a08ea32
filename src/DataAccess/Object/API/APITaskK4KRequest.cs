/*
 * Opens a K4K case for an account. The account, car and insurer ids, latitude and longitude are
 * Required, while the driver details, party fault and place are optional strings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace BelteDor.DataAccess.Object.API
{
    public class APITaskK4KRequest
    {
        [Required]
        public string AccId { get; set; }
        [Required]
        public string CarId { get; set; }
        [Required]
        public string InsId { get; set; }
        public string DriverFirstName { get; set; }
        public string DriverLastName { get; set; }
        public string DriverNumber { get; set; }
        /// <summary>
        /// A string here, while SyncPartyAtFault holds the same id as an int.
        /// </summary>
        public string PartyFaultId { get; set; }
        public string AccidentPlace { get; set; }
        [Required]
        public string Latitude { get; set; }
        [Required]
        public string Longitude { get; set; }
    }
}
