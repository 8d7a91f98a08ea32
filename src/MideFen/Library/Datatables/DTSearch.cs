/*
 * Search text sent for a grid column, read by GetSearchValueByColumnName.
 */
using System;

namespace MideFen.Library.Datatables
{
    public class DTSearch
    {
        public string Value { get; set; }
    }
}
