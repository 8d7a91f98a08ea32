/*
 * Request holding a single Required Email value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace BelteDor.DataAccess.Object.API
{
    public class APIForgotPasswordRequest
    {
        [Required]
        public string Email { get; set; }
    }
}
