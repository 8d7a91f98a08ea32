using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Linq;
using System.Reflection;
using BelteDor.DataAccess.Entity;

namespace BelteDor.DataAccess
{
    public class MyContext : DbContext
    {
        static MyContext()
        {
            // The schema is managed outside the application; never create or migrate it.
            Database.SetInitializer<MyContext>(null);
        }

        public MyContext() : base("name=MyContext")
        {
        }

        public MyContext(string nameOrConnectionString) : base(nameOrConnectionString)
        {
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Every [Table] class of the entity namespace is part of the model; the code reaches
            // them through Set<T>() only, so there are no DbSet properties.
            foreach (Type entityType in GetEntityTypes())
            {
                modelBuilder.RegisterEntityType(entityType);
            }

            // One-to-zero-or-one relations where the dependent row shares the principal's key and
            // has no navigation back, which the attributes alone cannot express.
            modelBuilder.Entity<CarInfo>().HasOptional(t => t.CarPolicy).WithRequired();
            modelBuilder.Entity<Insurer>().HasOptional(t => t.ConfigFeature).WithRequired();
        }

        private static Type[] GetEntityTypes()
        {
            Type[] types;
            try
            {
                types = typeof(MyContext).Assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                types = ex.Types.Where(t => t != null).ToArray();
            }

            return types
                .Where(t => t.IsClass && !t.IsAbstract && t.Namespace == "BelteDor.DataAccess.Entity"
                    && t.IsDefined(typeof(TableAttribute), false))
                .ToArray();
        }
    }
}
