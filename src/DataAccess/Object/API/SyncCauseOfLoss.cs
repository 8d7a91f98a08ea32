/*
 * One cause of loss for sync, with a CauseGroup string and nullable Sort and isActive values.
 */
using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class SyncCauseOfLoss
    {
        public string CauseId { get; set; }
        public string CauseName { get; set; }
        public string CauseGroup { get; set; }
        public int? Sort { get; set; }
        public bool? isActive { get; set; }
    }
}
