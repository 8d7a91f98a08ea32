/*
 * Sign-in body keyed by FacebookId, the only Required field; the profile strings, BirthDay
 * included, have no format enforced here.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace BelteDor.DataAccess.Object.API
{
    public class APIAccountSigninByFacebookRequest
    {
        [Required]
        public string FacebookId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string MobileNo { get; set; }
        public string Address { get; set; }
        public string BirthDay { get; set; }
    }
}
