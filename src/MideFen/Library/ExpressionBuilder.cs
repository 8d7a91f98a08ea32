/*
 * Builds predicates for LINQ to Entities step by step: start from True, then chain And calls, each
 * rebinding the added lambda's parameter onto the first lambda's. The result stays one lambda with
 * a single parameter, so it can be passed to Where and translated.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace MideFen.Library
{
    public static class ExpressionBuilder
    {
        /// <summary>
        /// Seed for chaining: AndAlso with true leaves the filter unchanged.
        /// </summary>
        public static Expression<Func<T, bool>> True<T>()
        {
            return t => true;
        }

        // The right body is rebound to the left parameter (no Expression.Invoke), so LINQ to
        // Entities can translate the combined predicate.
        public static Expression<Func<T, bool>> And<T>(this Expression<Func<T, bool>> left, Expression<Func<T, bool>> right)
        {
            var parameter = left.Parameters[0];
            var rightBody = new ParameterRebinder(right.Parameters[0], parameter).Visit(right.Body);
            return Expression.Lambda<Func<T, bool>>(Expression.AndAlso(left.Body, rightBody), parameter);
        }

        private class ParameterRebinder : ExpressionVisitor
        {
            private readonly ParameterExpression _from;
            private readonly ParameterExpression _to;

            public ParameterRebinder(ParameterExpression from, ParameterExpression to)
            {
                _from = from;
                _to = to;
            }

            protected override Expression VisitParameter(ParameterExpression node)
            {
                // Only the exact parameter object of the right lambda is replaced; any other
                // parameter, such as one in a nested lambda, stays as it is.
                return node == _from ? _to : base.VisitParameter(node);
            }
        }
    }
}
