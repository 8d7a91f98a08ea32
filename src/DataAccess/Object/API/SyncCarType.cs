/*
 * One car type for sync, with a logo and nullable Sort and isActive values.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class SyncCarType
    {
        public string CarTypeID { get; set; }
        public string CarTypeName { get; set; }
        public string Logo { get; set; }
        public int? Sort { get; set; }
        public bool? isActive { get; set; }
    }
}
