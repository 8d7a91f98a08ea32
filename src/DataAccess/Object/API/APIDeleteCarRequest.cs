/*
 * Only AccId is Required, and CarId is a string here, unlike the int CarId of the other car types.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace BelteDor.DataAccess.Object.API
{
    public class APIDeleteCarRequest
    {
        [Required]
        public string AccId { get; set; }
        public string CarId { get; set; }
    }
}
