/*
 * Turns a SortingCriteria list into Queryable OrderBy and ThenBy calls built as expression trees,
 * so the sort becomes part of the query sent to the provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace MideFen.Library
{
    public static class SortingExtensions
    {
        // Orders by property name (a dotted path is allowed) through Queryable.OrderBy/ThenBy, so
        // the ordering stays in the translated query. An empty criteria leaves the query as is.
        public static IQueryable<T> OrderBy<T>(this IQueryable<T> source, SortingCriteria sorting)
        {
            if (sorting == null || sorting.Count == 0)
            {
                return source;
            }

            var expression = source.Expression;
            var first = true;
            foreach (var sortBy in sorting)
            {
                // A fresh parameter for each key, because each key selector is a separate quoted
                // lambda.
                var parameter = Expression.Parameter(typeof(T), "t");
                Expression member = parameter;
                foreach (var name in sortBy.Name.Split('.'))
                {
                    // For "CarInfo.carYear" this builds t.CarInfo.carYear; a name that is not a
                    // property throws ArgumentException.
                    member = Expression.Property(member, name);
                }
                var keySelector = Expression.Lambda(member, parameter);

                string method;
                if (first)
                {
                    // Only the first key may start the ordering; a later OrderBy would replace the
                    // earlier keys instead of breaking ties.
                    method = sortBy.Direction == SortDirection.Descending ? "OrderByDescending" : "OrderBy";
                }
                else
                {
                    method = sortBy.Direction == SortDirection.Descending ? "ThenByDescending" : "ThenBy";
                }

                // The type arguments are the element type and the key's type, such as int? for
                // carYear, so Queryable's generic method resolves.
                expression = Expression.Call(typeof(Queryable), method, new[] { typeof(T), member.Type }, expression, Expression.Quote(keySelector));
                first = false;
            }

            // The provider builds the ordered query; nothing runs until it is enumerated.
            return source.Provider.CreateQuery<T>(expression);
        }
    }
}
