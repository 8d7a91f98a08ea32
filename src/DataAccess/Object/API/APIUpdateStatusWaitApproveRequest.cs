using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace BelteDor.DataAccess.Object.API
{
    public class APIUpdateStatusWaitApproveRequest
    {
        [Required]
        public string AccId { get; set; }
        [Required]
        public string TaskId { get; set; }
        // K4K, NA, ISP, CARGO or PROPERTY; any other value is answered with data not found.
        public string TaskTypeId { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
    }
}
