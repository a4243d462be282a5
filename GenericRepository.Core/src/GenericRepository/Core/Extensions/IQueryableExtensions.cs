/*
 * Adds repository-wide constraints to an IQueryable based on which marker interfaces the entity
 * type implements. A soft-delete filter (DateDeletedUtc is null) or, failing that, an active-only
 * filter is appended with Where. An ascending or descending sort on DisplayOrder may then be
 * wrapped around the result. Each lambda is built with reflection and expression trees, so the
 * query provider can translate it instead of running it in memory.
 */
using GenericRepository.Core.Interfaces;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace GenericRepository.Core.Extensions
{
    public static class IQueryableExtensions
    {
        /// <summary>
        /// Filters are applied before sorting, so the sort wraps the filtered query; a type
        /// implementing none of the interfaces comes back unchanged.
        /// </summary>
        public static IQueryable<T> ApplyRepositoryConstraints<T>(this IQueryable<T> existingQuery)
        {
            var interfaces = typeof(T).GetInterfaces();

            if (interfaces.Contains(typeof(ISaveableDelete)))
            {
                // The property is looked up on T by the interface member's name, so T must expose
                // a public DateDeletedUtc property.
                PropertyInfo isDeletedInfo = typeof(T).GetTypeInfo().GetProperty(nameof(ISaveableDelete.DateDeletedUtc));
                // create x=> x.DateDeletedUtc == null constraint
                var paramExpr = Expression.Parameter(typeof(T));
                // The null constant is typed as DateTime? so both operands of Equal share the
                // property's nullable type.
                var exprBody = Expression.Equal(Expression.MakeMemberAccess(paramExpr, isDeletedInfo), Expression.Constant(null, typeof(DateTime?)));
                var expr = Expression.Lambda<Func<T, bool>>(exprBody, paramExpr);
                existingQuery = existingQuery.Where(expr);
            }

            // The active filter is skipped when the type also supports soft delete; such an entity
            // with IsActive false but no deletion date is still returned.
            if (interfaces.Contains(typeof(ISaveableActive)) && !interfaces.Contains(typeof(ISaveableDelete)))
            {
                PropertyInfo isActiveInfo = typeof(T).GetTypeInfo().GetProperty(nameof(ISaveableActive.IsActive));

                // create x=> x.IsActive constraint
                var paramExpr = Expression.Parameter(typeof(T));
                var exprBody = Expression.Equal(Expression.MakeMemberAccess(paramExpr, isActiveInfo), Expression.Constant(true, typeof(bool)));
                var expr = Expression.Lambda<Func<T, bool>>(exprBody, paramExpr);
                existingQuery = existingQuery.Where(expr);
            }

            var type = typeof(T);
            // If a type implements both sort interfaces, or neither, no branch runs and the query
            // is returned unsorted.
            if (interfaces.Contains(typeof(IOrderable)) && !interfaces.Contains(typeof(IOrderableDescending)))
            {
                PropertyInfo displayOrderInfo = type.GetTypeInfo().GetProperty(nameof(IOrderable.DisplayOrder));

                // create x=> x.DisplayOrder
                ParameterExpression parameter = Expression.Parameter(type, "p");
                LambdaExpression sortExpression = Expression.Lambda(Expression.MakeMemberAccess(parameter, displayOrderInfo), parameter);

                // Queryable.OrderBy is generic over the source type and the key type, so both are
                // supplied here.
                var typeArguments = new Type[2] { type, displayOrderInfo.PropertyType };
                var methodName = "OrderBy";
                MethodCallExpression resultExpression = Expression.Call(typeof(Queryable), methodName, typeArguments,
                     existingQuery.Expression, Expression.Quote(sortExpression));

                // CreateQuery passes the built call to the same provider, so the result stays an
                // IQueryable; returning here skips the descending branch.
                return existingQuery.Provider.CreateQuery<T>(resultExpression);
            }

            if (interfaces.Contains(typeof(IOrderableDescending)) && !interfaces.Contains(typeof(IOrderable)))
            {
                PropertyInfo displayOrderInfo = type.GetTypeInfo().GetProperty(nameof(IOrderableDescending.DisplayOrder));

                // create x=> x.DisplayOrder
                ParameterExpression parameter = Expression.Parameter(type, "p");
                LambdaExpression sortExpression = Expression.Lambda(Expression.MakeMemberAccess(parameter, displayOrderInfo), parameter);

                var typeArguments = new Type[2] { type, displayOrderInfo.PropertyType };
                var methodName = "OrderByDescending";
                MethodCallExpression resultExpression = Expression.Call(typeof(Queryable), methodName, typeArguments,
                     existingQuery.Expression, Expression.Quote(sortExpression));

                return existingQuery.Provider.CreateQuery<T>(resultExpression);
            }

            return existingQuery;
        }
    }
}
