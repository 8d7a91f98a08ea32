using System;
using System.Collections.Generic;
using System.Linq;

namespace MideFen.Library.Datatables
{
    // Server-side request sent by the grid.
    public class DTParameters
    {
        public int Draw { get; set; }
        public int Start { get; set; }
        public int Length { get; set; }
        public DTColumn[] Columns { get; set; }
        public DTOrder[] Order { get; set; }

        // Data name of the column the grid is sorted by (first order entry), or null.
        public string SortOrder
        {
            get
            {
                if (Columns == null || Order == null || Order.Length == 0 || Order[0] == null)
                {
                    return null;
                }
                var index = Order[0].Column;
                if (index < 0 || index >= Columns.Length || Columns[index] == null)
                {
                    return null;
                }
                var column = Columns[index];
                return string.IsNullOrEmpty(column.Data) ? column.Name : column.Data;
            }
        }

        // Search text of the column whose name (or else data name) matches, ignoring case;
        // null when there is no such column.
        public string GetSearchValueByColumnName(string columnName)
        {
            if (Columns == null)
            {
                return null;
            }
            var column = Columns.FirstOrDefault(c => c != null && string.Equals(c.Name, columnName, StringComparison.OrdinalIgnoreCase))
                ?? Columns.FirstOrDefault(c => c != null && string.Equals(c.Data, columnName, StringComparison.OrdinalIgnoreCase));
            if (column == null || column.Search == null)
            {
                return null;
            }
            return column.Search.Value;
        }
    }
}
