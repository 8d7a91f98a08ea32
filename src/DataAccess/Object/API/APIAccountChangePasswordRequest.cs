/*
 * Request body for a password change; all three fields are Required, so model validation rejects a
 * body that lacks any of them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace BelteDor.DataAccess.Object.API
{
    public class APIAccountChangePasswordRequest
    {
        [Required]
        public string AccId { get; set; }
        [Required]
        public string CurrentPassword { get; set; }
        [Required]
        public string NewPassword { get; set; }
    }
}
