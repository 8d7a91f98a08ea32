/*
 * Holds a case number with its latitude, longitude and place, all as strings.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class Location
    {
        public string caseNumber { get; set; }
        public string latitude { get; set; }
        public string longitude { get; set; }
        public string place { get; set; }
    }
}
