/*
 * One insurer for sync, with phone, logo, nullable Sort and IsActive, and its SyncConfigFeature
 * switches nested inside.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class SyncInsurer
    {
        public string InsurerId { get; set; }
        public string InsurerName { get; set; }
        public string Tel { get; set; }
        public string Logo { get; set; }
        public int? Sort { get; set; }
        public bool? IsActive { get; set; }
        public SyncConfigFeature ConfigFeature { get; set; }
    }
}
