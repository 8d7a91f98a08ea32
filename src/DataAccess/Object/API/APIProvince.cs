/*
 * Province with a code, a name and a nullable geoID, using lower-camel member names.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class APIProvince
    {
        public int? geoID { get; set; }
        public string provinceCode { get; set; }
        public string provinceName { get; set; }
    }
}
