/*
 * Direction of a SortBy; only Descending changes the method that SortingExtensions chooses.
 */
using System;

namespace MideFen.Library
{
    public enum SortDirection
    {
        Ascending = 0,
        Descending = 1
    }
}
