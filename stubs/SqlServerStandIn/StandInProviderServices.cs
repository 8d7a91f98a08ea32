// Part of a stand-in for SQL Server used for tests and the example: the EF6 provider (EF's own SQL Server
// SQL generator writes the T-SQL, StandInCommand runs it on PostgreSQL) and the DbConfiguration that plugs it in.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.SqlServer;

namespace SqlServerStandIn
{
    public sealed class StandInProviderServices : DbProviderServices
    {
        public const string Token = "2012";
        public static readonly StandInProviderServices Instance = new StandInProviderServices();

        protected override string GetDbProviderManifestToken(DbConnection connection) => Token;
        protected override DbProviderManifest GetDbProviderManifest(string token) => SqlProviderServices.Instance.GetProviderManifest(Token);

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest manifest, DbCommandTree tree)
        {
            var sql = SqlProviderServices.Instance.CreateCommandDefinition(manifest, tree).CreateCommand();
            var cmd = new StandInCommand { CommandText = sql.CommandText, CommandType = sql.CommandType };
            foreach (DbParameter p in sql.Parameters) cmd.Parameters.Add(p);
            return new Definition(cmd);
        }

        sealed class Definition : DbCommandDefinition { public Definition(StandInCommand prototype) : base(prototype, c => (DbCommand)((ICloneable)c).Clone()) { } }

        // the schema is made by SQL scripts, never by EF
        protected override bool DbDatabaseExists(DbConnection connection, int? commandTimeout, Lazy<StoreItemCollection> storeItemCollection) => true;
    }

    /// <summary>Makes connections for contexts whose name is not a connection string of the App.config.</summary>
    public sealed class StandInConnectionFactory : IDbConnectionFactory
    {
        readonly string baseConnectionString;
        public StandInConnectionFactory(string baseConnectionString = null)
        {
            this.baseConnectionString = baseConnectionString ?? "Host=127.0.0.1;Port=%PGPORT%;Username=postgres";
        }

        public DbConnection CreateConnection(string nameOrConnectionString) =>
            new StandInConnection(nameOrConnectionString.Contains("=") ? nameOrConnectionString
                : baseConnectionString + ";Database=" + nameOrConnectionString);
    }

    /// <summary>
    /// Plugs the stand-in in for "System.Data.SqlClient": DbConfiguration.SetConfiguration(new SqlServerStandInConfiguration())
    /// before the first context, or &lt;entityFramework codeConfigurationType="SqlServerStandIn.SqlServerStandInConfiguration, SqlServerStandIn"&gt;.
    /// </summary>
    public class SqlServerStandInConfiguration : DbConfiguration
    {
        const string SqlClient = "System.Data.SqlClient";

        public SqlServerStandInConfiguration() : this(null) { }

        /// <param name="defaultConnectionString">for contexts named by a bare name that no App.config entry has
        /// (the name becomes the database); default Host=127.0.0.1;Port=%PGPORT%;Username=postgres</param>
        public SqlServerStandInConfiguration(string defaultConnectionString)
        {
            SetProviderFactory(SqlClient, StandInFactory.Instance);
            SetProviderServices(SqlClient, StandInProviderServices.Instance);
            SetDefaultConnectionFactory(new StandInConnectionFactory(defaultConnectionString));
            SetManifestTokenResolver(new TokenResolver());
            SetTableExistenceChecker(SqlClient, new TablesExist());
            // also wins over a <provider invariantName="System.Data.SqlClient"> line of the App.config
            Loaded += (s, e) =>
            {
                e.ReplaceService<DbProviderServices>((service, key) => SqlClient.Equals(key) ? StandInProviderServices.Instance : service);
                e.ReplaceService<TableExistenceChecker>((service, key) => SqlClient.Equals(key) ? new TablesExist() : service);
            };
        }

        // the schema comes from SQL scripts: EF's initializers must never try to create tables
        sealed class TablesExist : TableExistenceChecker
        {
            public override bool AnyModelTableExistsInDatabase(ObjectContext context, DbConnection connection,
                IEnumerable<EntitySet> modelTables, string edmMetadataContextTableName) => true;
        }

        sealed class TokenResolver : IManifestTokenResolver
        {
            public string ResolveManifestToken(DbConnection connection) => StandInProviderServices.Token;
        }
    }
}
