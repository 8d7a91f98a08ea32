/*
 * Returns both matched sides as APIParties: the caller's own and the other party's.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class APITaskK4KMatchingResponse
    {
        public APIParties MyInfo { get; set; }
        public APIParties PartiesInfo { get; set; }
    }
}
