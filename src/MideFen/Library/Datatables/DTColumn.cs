/*
 * One grid column: its data field, its name and its search text.
 */
using System;

namespace MideFen.Library.Datatables
{
    public class DTColumn
    {
        public string Data { get; set; }
        public string Name { get; set; }
        public DTSearch Search { get; set; }
    }
}
