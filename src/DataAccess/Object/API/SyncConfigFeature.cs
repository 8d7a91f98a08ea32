/*
 * Five on/off feature switches for an insurer; they are plain bools, so an absent value reads as
 * false.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class SyncConfigFeature
    {
        public bool FeatureDry { get; set; }
        public bool FeatureIsp { get; set; }
        public bool FeatureK4k { get; set; }
        public bool FeatureLert { get; set; }
        public bool FeatureRoadside { get; set; }
    }
}
