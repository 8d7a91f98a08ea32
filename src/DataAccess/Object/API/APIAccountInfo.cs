/*
 * Account profile sent to clients. Only AccId is Required and the other strings may be null.
 * IsVerify is a plain bool, so it reads false when it is not set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace BelteDor.DataAccess.Object.API
{
    public class APIAccountInfo
    {
        [Required]
        public string AccId { get; set; }
        public string Username { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Gender { get; set; }
        public string Email { get; set; }
        public string MobileNo { get; set; }
        public string FacebookId { get; set; }
        public string LineId { get; set; }
        public bool IsVerify { get; set; }
        public string UserImage { get; set; }
    }
}
