/*
 * Asks for master data in a language, with a Criteria string and a comid value.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class SyncMasterDataRequest
    {
        public string Language { get; set; }
        public string Criteria { get; set; }
        public string comid { get; set; }
    }
}
