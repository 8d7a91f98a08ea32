using System;
using System.Collections.Generic;

namespace MideFen.Library
{
    public class PagingCriteria
    {
        // Zero-based page number.
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
    }
}
