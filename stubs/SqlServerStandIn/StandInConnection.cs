// Part of a stand-in for SQL Server used for tests and the example:
// ADO.NET connection, transaction and factory that wrap Npgsql's.
using System;
using System.Data;
using System.Data.Common;
using System.Transactions;
using Npgsql;
using IsolationLevel = System.Data.IsolationLevel;

namespace SqlServerStandIn
{
    public sealed class StandInConnection : DbConnection
    {
        internal readonly NpgsqlConnection Inner;

        public StandInConnection() : this(new NpgsqlConnection()) { }
        public StandInConnection(string connectionString) : this(new NpgsqlConnection()) { ConnectionString = connectionString; }
        StandInConnection(NpgsqlConnection inner) { Inner = inner; }

        /// <summary>Npgsql's connection string; %NAME% parts are environment variables, e.g. Port=%PGPORT%.</summary>
        public override string ConnectionString
        {
            get => Inner.ConnectionString;
            // The connection string uses Npgsql's keywords, not SqlConnection's, and %NAME% parts
            // are expanded; SqlConnection does neither.
            set => Inner.ConnectionString = value == null ? null : Environment.ExpandEnvironmentVariables(value);
        }
        public override string Database => Inner.Database;
        public override string DataSource => Inner.DataSource;
        public override string ServerVersion => Inner.ServerVersion;
        public override ConnectionState State => Inner.State;
        public override int ConnectionTimeout => Inner.ConnectionTimeout;
        protected override DbProviderFactory DbProviderFactory => StandInFactory.Instance;

        public override void Open()
        {
            Inner.Open();
            OnStateChange(new StateChangeEventArgs(ConnectionState.Closed, ConnectionState.Open));
        }

        public override void Close()
        {
            if (Inner.State == ConnectionState.Closed) return;
            Inner.Close();
            OnStateChange(new StateChangeEventArgs(ConnectionState.Open, ConnectionState.Closed));
        }

        public override void ChangeDatabase(string databaseName) => Inner.ChangeDatabase(databaseName);
        public override void EnlistTransaction(Transaction transaction) => Inner.EnlistTransaction(transaction);
        protected override DbTransaction BeginDbTransaction(IsolationLevel level) =>
            new StandInTransaction(this, level == IsolationLevel.Unspecified ? Inner.BeginTransaction() : Inner.BeginTransaction(level));
        protected override DbCommand CreateDbCommand() => new StandInCommand { Connection = this };

        protected override void Dispose(bool disposing)
        {
            if (disposing) { Close(); Inner.Dispose(); }
            base.Dispose(disposing);
        }
    }

    public sealed class StandInTransaction : DbTransaction
    {
        readonly StandInConnection connection;
        internal readonly NpgsqlTransaction Inner;
        internal StandInTransaction(StandInConnection connection, NpgsqlTransaction inner) { this.connection = connection; Inner = inner; }
        protected override DbConnection DbConnection => Inner.Connection == null ? null : connection;
        public override IsolationLevel IsolationLevel => Inner.IsolationLevel;
        public override void Commit() => Inner.Commit();
        public override void Rollback() => Inner.Rollback();
        protected override void Dispose(bool disposing) { if (disposing) Inner.Dispose(); base.Dispose(disposing); }
    }

    public sealed class StandInFactory : DbProviderFactory
    {
        public static readonly StandInFactory Instance = new StandInFactory();
        public override DbConnection CreateConnection() => new StandInConnection();
        public override DbCommand CreateCommand() => new StandInCommand();
        public override DbParameter CreateParameter() => new NpgsqlParameter();
        /// <summary>
        /// The builder is Npgsql's, so SQL Server keywords such as Data Source or Initial Catalog
        /// are not understood by it.
        /// </summary>
        public override DbConnectionStringBuilder CreateConnectionStringBuilder() => new NpgsqlConnectionStringBuilder();
    }
}
