/*
 * Like the K4K body but with no third party: it holds only the location and the policy owner.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class NARequestData
    {
        public Location Location { get; set; }
        public PolicyOwner policyOwner { get; set; }
    }
}
