using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using MideFen.Library.Datatables;

namespace MideFen.Library
{
    public class ResultSet<T>
    {
        // Number of rows that pass the predicate, before paging.
        public int rowCount { get; set; }

        // Filters in the database, then orders and pages in memory: the sort key is a compiled
        // delegate, so it cannot be translated. The direction comes from the grid's first order
        // entry; a null key keeps the query order.
        public List<T> GetResultFuncOrderBy(DTParameters param, IQueryable<T> query, Expression<Func<T, bool>> predicate, Func<T, object> orderings)
        {
            var filtered = query.Where(predicate);
            rowCount = filtered.Count();

            IEnumerable<T> rows = filtered.AsEnumerable();
            if (orderings != null)
            {
                rows = IsDescending(param) ? rows.OrderByDescending(orderings) : rows.OrderBy(orderings);
            }
            if (param.Start > 0)
            {
                rows = rows.Skip(param.Start);
            }
            // DataTables sends -1 for "all rows".
            if (param.Length > 0)
            {
                rows = rows.Take(param.Length);
            }
            return rows.ToList();
        }

        private static bool IsDescending(DTParameters param)
        {
            return param.Order != null && param.Order.Length > 0 && param.Order[0] != null
                && string.Equals(param.Order[0].Dir, "desc", StringComparison.OrdinalIgnoreCase);
        }
    }
}
