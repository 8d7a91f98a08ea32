/*
 * Device details with lower-case member names kept as written; only accId and token are Required.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace BelteDor.DataAccess.Object.API
{
    public class APIDevice
    {
        [Required]
        public string accId { get; set; }
        public string appId { get; set; }
        public string deviceType { get; set; }
        public string manufaturer { get; set; }
        public string model { get; set; }
        public string os_version { get; set; }
        [Required]
        public string token { get; set; }
    }
}
