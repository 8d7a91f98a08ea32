/*
 * One party: a token id, the car, the driver's name and number, and a SyncPartyAtFault value.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class APIParties
    {
        public string TokenId { get; set; }
        public APICarInfo CarInfo { get; set; }
        public string DriverFirstName { get; set; }
        public string DriverLastName { get; set; }
        public string DriverNumber { get; set; }
        public SyncPartyAtFault PartyAtFault { get; set; }
    }
}
