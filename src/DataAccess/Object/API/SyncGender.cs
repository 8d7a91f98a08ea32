/*
 * One gender entry for sync; Sort and IsActive are non-nullable, so they default to 0 and false.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class SyncGender
    {
        public string GenderId { get; set; }
        public string GenderName { get; set; }
        public int Sort { get; set; }
        public bool IsActive { get; set; }
    }
}
