/*
 * Returns a policy number with the owner's first name, last name and mobile number.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class PolicyResult
    {
        public string policy_no { get; set; }
        public string owner_first_name { get; set; }
        public string owner_last_name { get; set; }
        public string owner_mobile_no { get; set; }
    }
}
