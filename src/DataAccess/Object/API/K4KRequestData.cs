/*
 * Groups a location, the policy owner and the third party into one request body.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class K4KRequestData
    {
        public Location Location { get; set; }
        public PolicyOwner policyOwner { get; set; }
        public ThirdParty thirdParty { get; set; }
    }
}
