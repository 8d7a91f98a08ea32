/*
 * One province for sync, keyed by ProvinceCode, with a name, a title and nullable GeoID, Sort and
 * isActive values.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class SyncProvince
    {
        public string ProvinceCode { get; set; }
        public string ProvinceName { get; set; }
        public string ProvinceTitle { get; set; }
        public int? GeoID { get; set; }
        public int? Sort { get; set; }
        public bool? isActive { get; set; }
    }
}
