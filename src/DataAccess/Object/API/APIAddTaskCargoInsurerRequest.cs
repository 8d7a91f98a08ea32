/*
 * Request to open a cargo task, in which only AccId is Required. Every value arrives as a string
 * or a list, and most fields share their names with TaskCargo columns. The province comes as
 * AccidentProvice and the driver's number as DriverNumber.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace BelteDor.DataAccess.Object.API
{
    public class APIAddTaskCargoInsurerRequest
    {
        [Required]
        public string AccId { get; set; }
        public string InsId { get; set; }
        /// <summary>
        /// A plain string; this class checks no date format.
        /// </summary>
        public string AccidentDateTime { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string AccidentPlace { get; set; }
        public string AccidentProvice { get; set; }
        public string AccidentDesc { get; set; }
        public string DriverFirstName { get; set; }
        public string DriverLastName { get; set; }
        public string DriverNumber { get; set; }
        public string PolicyCode { get; set; }
        public string CarRegisTruck { get; set; }
        public string InformerFirstName { get; set; }
        public string InformerLastName { get; set; }
        public string InformerPhoneNumber { get; set; }
        public string AccidentAmphurCode { get; set; }
        public string AccidentDistrictCode { get; set; }
        public string AccidentDamage { get; set; }
        public string Note { get; set; }
        public string CarryProduct { get; set; }
        /// <summary>
        /// Each entry carries its own Id and CauseId.
        /// </summary>
        public List<APIClaimCauseOfLoss> ClaimCauseOfLosses { get; set; }
        // Optional; when set it must be a Guid string.
        public string AppId { get; set; }
    }
}
