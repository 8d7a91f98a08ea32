/*
 * Wraps one MyContext for entity type T. Queries are returned as IQueryable, so filters run only
 * when the caller enumerates them. Add and Remove only stage changes until SaveChanges writes
 * them.
 */
using System;
using System.Linq;
using System.Linq.Expressions;

namespace BelteDor.DataAccess
{
    public class Repository<T> where T : class
    {
        private readonly MyContext _context;

        public Repository(MyContext context)
        {
            _context = context;
        }

        public IQueryable<T> GetQuery()
        {
            return _context.Set<T>();
        }

        public IQueryable<T> Find(Expression<Func<T, bool>> predicate)
        {
            return _context.Set<T>().Where(predicate);
        }

        /// <summary>
        /// Throws InvalidOperationException when nothing matches; use Find followed by
        /// FirstOrDefault to get null instead.
        /// </summary>
        public T First(Expression<Func<T, bool>> predicate)
        {
            return _context.Set<T>().First(predicate);
        }

        public void Add(T entity)
        {
            _context.Set<T>().Add(entity);
        }

        public void Remove(T entity)
        {
            _context.Set<T>().Remove(entity);
        }

        public int SaveChanges()
        {
            return _context.SaveChanges();
        }
    }
}
