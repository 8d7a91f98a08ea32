/*
 * Sign-up body with Required Username and Password plus optional Firstname and Lastname, the same
 * shape as APIAccountSignupFenrifenRequest.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace BelteDor.DataAccess.Object.API
{
    public class APIAccountSignupCyvatiaRequest
    {
        [Required]
        public string Username { get; set; }
        [Required]
        public string Password { get; set; }
        public string Firstname { get; set; }
        public string Lastname { get; set; }
    }
}
