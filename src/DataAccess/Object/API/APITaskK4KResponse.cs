/*
 * Returns the caller's token id together with the list of parties in the case.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class APITaskK4KResponse
    {
        public string MyTokenId { get; set; }
        public List<APIParties> Parties { get; set; }
    }
}
