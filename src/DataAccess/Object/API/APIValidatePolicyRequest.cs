/*
 * Asks to validate a policy for an account. Only AccId is Required, and CarId is a nullable int
 * while the other ids here are strings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace BelteDor.DataAccess.Object.API
{
    public class APIValidatePolicyRequest
    {
        [Required]
        public string AccId { get; set; }
        public int? CarId { get; set; }
        public string DriverName { get; set; }
        public string DriverLastname { get; set; }
        public string DriverNumber { get; set; }
    }
}
