/*
 * One sort key: a property name or a dotted path, with its direction.
 */
using System;
using System.Collections.Generic;

namespace MideFen.Library
{
    public class SortBy
    {
        public string Name { get; set; }
        public SortDirection Direction { get; set; }
    }
}
