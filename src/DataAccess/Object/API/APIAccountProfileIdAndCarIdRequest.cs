/*
 * Request carrying a user, a driver and a car, with the car given by registration text and by
 * province, brand and model names. UserId and both registration parts are Required, while AccId
 * may be left out.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace BelteDor.DataAccess.Object.API
{
    public class APIAccountProfileIdAndCarIdRequest
    {
        public string AccId { get; set; }
        [Required]
        public string UserId { get; set; }
        public string DriverFirstName { get; set; }
        public string DriverLastName { get; set; }
        public string DriverNumber { get; set; }
        [Required]
        public string CarRegisFront { get; set; }
        [Required]
        public string CarRegisBack { get; set; }
        public string CarRegisProvinceName { get; set; }
        public string CarBrandName { get; set; }
        public string CarModelName { get; set; }
    }
}
