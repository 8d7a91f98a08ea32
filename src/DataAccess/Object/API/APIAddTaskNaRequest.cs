/*
 * Request carrying an account, a car id, accident details as strings and a cause-of-loss list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace BelteDor.DataAccess.Object.API
{
    public class APIAddTaskNaRequest
    {
        [Required]
        public string AccId { get; set; }
        /// <summary>
        /// CarId is nullable so that Required can reject a missing value, because a plain int would
        /// default to 0 and always pass.
        /// </summary>
        [Required]
        public int? CarId { get; set; }
        public string AccidentDateTime { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string AccidentPlace { get; set; }
        public string AccidentProvice { get; set; }
        public string AccidentDesc { get; set; }
        public string DriverFirstName { get; set; }
        public string DriverLastName { get; set; }
        public string DriverNumber { get; set; }
        public List<APIClaimCauseOfLoss> ClaimCauseOfLosses { get; set; }
    }
}
