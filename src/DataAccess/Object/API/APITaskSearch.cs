using System;
using System.Collections.Generic;

namespace BelteDor.DataAccess.Object.API
{
    public class APITaskSearch
    {
        // All optional: 0 page values fall back to page 1 and 20 rows, empty filters are skipped.
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
        public string AccId { get; set; }
        public string TaskTypeId { get; set; }
        // Last sync time; only tasks changed after it are returned.
        public string Criteria { get; set; }
        public string InsId { get; set; }
    }
}
