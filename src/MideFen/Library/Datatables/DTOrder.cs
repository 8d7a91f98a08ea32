using System;

namespace MideFen.Library.Datatables
{
    public class DTOrder
    {
        // Index into DTParameters.Columns.
        public int Column { get; set; }
        // "asc" or "desc".
        public string Dir { get; set; }
    }
}
