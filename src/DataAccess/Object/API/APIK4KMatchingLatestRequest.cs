/*
 * Request with an account id and a position given as latitude and longitude strings, none of them
 * Required.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class APIK4KMatchingLatestRequest
    {
        public string AccId { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
    }
}
