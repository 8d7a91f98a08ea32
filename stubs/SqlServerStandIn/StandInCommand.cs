// Part of a stand-in for SQL Server used for tests and the example:
// a command that keeps any DbParameter, rewrites its T-SQL and runs it through Npgsql.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Npgsql;
using NpgsqlTypes;

namespace SqlServerStandIn
{
    public sealed class StandInCommand : DbCommand, ICloneable
    {
        static readonly bool Log = Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_LOG") == "1";
        static readonly ConcurrentDictionary<string, string> ProcNames = new ConcurrentDictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        readonly StandInParameterCollection parameters = new StandInParameterCollection();
        NpgsqlCommand running;

        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; } = 30;
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get; set; }
        protected override DbTransaction DbTransaction { get; set; }
        protected override DbParameterCollection DbParameterCollection => parameters;
        /// <summary>
        /// Parameters from CreateParameter are NpgsqlParameter, not SqlParameter, so code that
        /// casts them to SqlParameter or sets SqlDbType fails with this stub.
        /// </summary>
        protected override DbParameter CreateDbParameter() => new NpgsqlParameter();

        public object Clone()
        {
            var c = new StandInCommand { CommandText = CommandText, CommandTimeout = CommandTimeout, CommandType = CommandType,
                Connection = Connection, Transaction = Transaction };
            foreach (DbParameter p in parameters) c.parameters.Add(((ICloneable)p).Clone());
            return c;
        }

        NpgsqlCommand Build()
        {
            var conn = (StandInConnection)Connection ?? throw new InvalidOperationException("The command has no connection.");
            string name, args, text = CommandText;
            bool proc = CommandType == CommandType.StoredProcedure;
            // The arguments go to the PostgreSQL function in the order the parameters were added.
            // SqlCommand passes stored-procedure parameters by name, so their order does not
            // matter there.
            if (proc) { name = text; args = string.Join(",", parameters.Cast<DbParameter>().Select(p => "@" + p.ParameterName.TrimStart('@'))); }
            else proc = TSql.IsProcCall(text, out name, out args);
            text = proc ? "SELECT * FROM \"" + ProcNames.GetOrAdd(name, n => ProcName(conn.Inner, n)) + "\"(" + args + ")" : TSql.ToPostgres(text);
            if (Log) Console.Error.WriteLine("-- T-SQL:\n" + CommandText + "\n-- PostgreSQL:\n" + text + "\n");
            var cmd = new NpgsqlCommand(text, conn.Inner, ((StandInTransaction)Transaction)?.Inner) { CommandTimeout = CommandTimeout };
            // strings sent to a function go untyped, so that PostgreSQL picks the type the function declares (uuid, text, ...)
            foreach (DbParameter p in parameters) cmd.Parameters.Add(ToNpgsql(p, untypedStrings: proc));
            return running = cmd;
        }

        // the function's name as the schema spells it (quoted or not)
        static string ProcName(NpgsqlConnection c, string name)
        {
            using (var cmd = new NpgsqlCommand("SELECT proname FROM pg_proc WHERE lower(proname) = lower(@n) ORDER BY proname = @n DESC LIMIT 1", c))
            {
                cmd.Parameters.AddWithValue("n", name);
                return cmd.ExecuteScalar() as string ?? name;
            }
        }

        static NpgsqlParameter ToNpgsql(DbParameter p, bool untypedStrings)
        {
            var r = new NpgsqlParameter { ParameterName = p.ParameterName?.TrimStart('@', ':'), Direction = p.Direction,
                Value = p.Value ?? DBNull.Value };
            if (p is NpgsqlParameter np && np.NpgsqlDbType != NpgsqlDbType.Unknown) { r.NpgsqlDbType = np.NpgsqlDbType; return r; }
            var v = r.Value;
            switch (p.DbType)
            {
                case DbType.AnsiString: case DbType.String: case DbType.AnsiStringFixedLength: case DbType.StringFixedLength: case DbType.Xml:
                    r.NpgsqlDbType = untypedStrings && v != DBNull.Value ? NpgsqlDbType.Unknown : NpgsqlDbType.Text; break;
                case DbType.Boolean: r.NpgsqlDbType = NpgsqlDbType.Boolean; break;
                case DbType.Byte: case DbType.SByte: case DbType.Int16: r.NpgsqlDbType = NpgsqlDbType.Smallint; break;
                case DbType.Int32: case DbType.UInt16: r.NpgsqlDbType = NpgsqlDbType.Integer; break;
                case DbType.Int64: case DbType.UInt32: r.NpgsqlDbType = NpgsqlDbType.Bigint; break;
                case DbType.Single: r.NpgsqlDbType = NpgsqlDbType.Real; break;
                case DbType.Double: r.NpgsqlDbType = NpgsqlDbType.Double; break;
                case DbType.Decimal: case DbType.Currency: case DbType.VarNumeric: case DbType.UInt64: r.NpgsqlDbType = NpgsqlDbType.Numeric; break;
                case DbType.Date: r.NpgsqlDbType = NpgsqlDbType.Date; break;
                case DbType.DateTime: case DbType.DateTime2: r.NpgsqlDbType = NpgsqlDbType.Timestamp; break;
                case DbType.DateTimeOffset: r.NpgsqlDbType = NpgsqlDbType.TimestampTz; break;
                case DbType.Time: r.NpgsqlDbType = NpgsqlDbType.Time; break;
                case DbType.Guid: r.NpgsqlDbType = NpgsqlDbType.Uuid; break;
                case DbType.Binary: r.NpgsqlDbType = NpgsqlDbType.Bytea; break;
            }
            if (v is byte b) r.Value = (short)b; else if (v is sbyte sb) r.Value = (short)sb;
            else if (v is ushort us) r.Value = (int)us; else if (v is uint ui) r.Value = (long)ui; else if (v is ulong ul) r.Value = (decimal)ul;
            return r;
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => Build().ExecuteReader(behavior);
        public override int ExecuteNonQuery() { using (var c = Build()) return c.ExecuteNonQuery(); }
        public override object ExecuteScalar() { using (var c = Build()) return c.ExecuteScalar(); }
        /// <summary>
        /// Prepare does nothing here. SqlCommand.Prepare prepares the statement on the server and
        /// throws when the connection is closed or a variable-length parameter has no Size.
        /// </summary>
        public override void Prepare() { }
        public override void Cancel() => running?.Cancel();
    }

    public sealed class StandInParameterCollection : DbParameterCollection
    {
        readonly List<DbParameter> list = new List<DbParameter>();
        public override int Count => list.Count;
        public override object SyncRoot => list;
        public override int Add(object value) { list.Add((DbParameter)value); return list.Count - 1; }
        public override void AddRange(Array values) { foreach (var v in values) Add(v); }
        public override void Clear() => list.Clear();
        public override bool Contains(object value) => list.Contains(value);
        public override bool Contains(string value) => IndexOf(value) >= 0;
        public override void CopyTo(Array array, int index) => ((ICollection)list).CopyTo(array, index);
        public override IEnumerator GetEnumerator() => list.GetEnumerator();
        public override int IndexOf(object value) => list.IndexOf((DbParameter)value);
        public override int IndexOf(string name) => list.FindIndex(p => p.ParameterName?.TrimStart('@') == name?.TrimStart('@'));
        public override void Insert(int index, object value) => list.Insert(index, (DbParameter)value);
        public override void Remove(object value) => list.Remove((DbParameter)value);
        public override void RemoveAt(int index) => list.RemoveAt(index);
        public override void RemoveAt(string name) => list.RemoveAt(IndexOf(name));
        protected override DbParameter GetParameter(int index) => list[index];
        /// <summary>
        /// A name that is not in the list gives index -1, so the list throws
        /// ArgumentOutOfRangeException. SqlParameterCollection throws IndexOutOfRangeException for
        /// an unknown name.
        /// </summary>
        protected override DbParameter GetParameter(string name) => list[IndexOf(name)];
        protected override void SetParameter(int index, DbParameter value) => list[index] = value;
        protected override void SetParameter(string name, DbParameter value) => list[IndexOf(name)] = value;
    }
}
