using System;
using System.Collections.Generic;

namespace MideFen.Library
{
    // Sort keys in priority order: the first is the primary order, the rest break ties.
    public class SortingCriteria : List<SortBy>
    {
    }
}
