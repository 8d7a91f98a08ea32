/*
 * One party-at-fault entry; its id is an int here but a string in APITaskK4KRequest.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class SyncPartyAtFault
    {
        public int PartyFaultId { get; set; }
        public string PartyFaultName { get; set; }
        public int? Sort { get; set; }
        public bool isActive { get; set; }
    }
}
