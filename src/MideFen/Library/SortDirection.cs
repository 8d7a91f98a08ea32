using System;

namespace MideFen.Library
{
    public enum SortDirection
    {
        Ascending = 0,
        Asc = Ascending,
        Descending = 1
    }
}
