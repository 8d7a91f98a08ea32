/*
 * Entity Framework 6 context over the surveyor database, exposing tasks, QR code task logs,
 * companies and departments. Other entities are reached through navigation properties.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using MideFen.DataAccess.Entity;

namespace MideFen.DataAccess
{
    public class SurveyorContext : DbContext
    {
        static SurveyorContext()
        {
            // The surveyor database already exists and is owned by the surveyor system.
            Database.SetInitializer<SurveyorContext>(null);
        }

        /// <summary>
        /// Reads the connection string named SurveyorContext from the application configuration.
        /// </summary>
        public SurveyorContext() : base("name=SurveyorContext")
        {
        }

        public DbSet<Task> Tasks { get; set; }

        public DbSet<SurveyorQRCodeTaskLog> SurveyorQRCodeTaskLogs { get; set; }

        public DbSet<Company> Companies { get; set; }

        public DbSet<Department> Departments { get; set; }
    }
}
