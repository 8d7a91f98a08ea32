using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class APIClaimCauseOfLoss
    {
        // 0 marks a new cause; a stored cause keeps its link Id.
        public long Id { get; set; }
        public string CauseId { get; set; }
        public SyncCauseOfLoss CauseOfLoss { get; set; }
    }
}
