/*
 * One car model for sync, tied to its brand by CarBrandId; Sort and isActive may be null.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class SyncCarModel
    {
        public string CarModelId { get; set; }
        public string CarModelName { get; set; }
        public string CarBrandId { get; set; }
        public int? Sort { get; set; }
        public bool? isActive { get; set; }
    }
}
