/*
 * One picture type for sync, with a group name and nullable Sort and isActive values.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class SyncPictureType
    {
        public string PictureTypeId { get; set; }
        public string PictureType { get; set; }
        public string PictureGroup { get; set; }
        public int? Sort { get; set; }
        public bool? isActive { get; set; }
    }
}
