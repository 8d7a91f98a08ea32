/*
 * Request to save a car. AccId and both registration parts are Required, CarId is nullable, and
 * province, brand and model arrive as ids.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace BelteDor.DataAccess.Object.API
{
    public class APICarInfoRequest
    {
        [Required]
        public string AccId { get; set; }
        public int? CarId { get; set; }
        [Required]
        public string CarRegisFront { get; set; }
        [Required]
        public string CarRegisBack { get; set; }
        public string CarRegisProvinceCode { get; set; }
        public string CarBrandId { get; set; }
        public string CarModelId { get; set; }
        public APICarPolicy CarPolicy { get; set; }
    }
}
