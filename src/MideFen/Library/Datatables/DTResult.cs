using System;
using System.Collections.Generic;

namespace MideFen.Library.Datatables
{
    // Server-side response for the grid, with the per-status counters of the task list.
    public class DTResult<T>
    {
        public int draw { get; set; }
        public List<T> data { get; set; }
        public int recordsFiltered { get; set; }
        public int recordsTotal { get; set; }
        public int await { get; set; }
        public int editTask { get; set; }
        public int preApprove { get; set; }
        public int imgApprove { get; set; }
        public int approved { get; set; }
    }
}
