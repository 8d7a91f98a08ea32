/*
 * Updates a cargo task for an account. Only AccId and TaskId are Required; every other field,
 * including the accident date-time and coordinates, is an optional string. The accident location
 * is given as place text plus province, AccidentAmphurCode and AccidentDistrictCode, and claim
 * causes come as a list of APIClaimCauseOfLoss.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace BelteDor.DataAccess.Object.API
{
    public class APIUpdateTaskCargoInsurerRequest
    {
        [Required]
        public string AccId { get; set; }
        [Required]
        public string TaskId { get; set; }
        /// <summary>
        /// A string, so this type does not check its format.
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
        public List<APIClaimCauseOfLoss> ClaimCauseOfLosses { get; set; }
    }
}
