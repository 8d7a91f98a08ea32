using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace BelteDor.DataAccess.Object.API
{
    public class APIAddTaskInspectionQuavemexRequest
    {
        [Required]
        public string AccId { get; set; }
        public string PolicyInsId { get; set; }
        public string CarRegisFront { get; set; }
        public string CarRegisBack { get; set; }
        public string CarRegisProvinceCode { get; set; }
        public string CarModelId { get; set; }
        public string CarBrandId { get; set; }
        public string CarMile { get; set; }
        public string PolicyFirstName { get; set; }
        public string PolicyLastName { get; set; }
        public string PolicyPhoneNumber { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string Ref1 { get; set; }
        public string Ref2 { get; set; }
        // Optional; when set it must be a Guid string.
        public string AppId { get; set; }
    }
}
