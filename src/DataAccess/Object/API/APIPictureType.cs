/*
 * Picture type for clients, with an id, the type text, a group and a nullable Sort.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class APIPictureType
    {
        public string PictureTypeId { get; set; }
        public string PictureType { get; set; }
        public string Group { get; set; }
        public int? Sort { get; set; }
    }
}
