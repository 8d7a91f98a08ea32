// Part of a stand-in for SQL Server used for tests and the example:
// rewrites the T-SQL that EF6's SQL Server generator writes into PostgreSQL (see setup.sql for the rest).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    internal static class TSql
    {
        static readonly ConcurrentDictionary<string, string> Cache = new ConcurrentDictionary<string, string>();
        static readonly Regex Lexer = new Regex(
            @"\s+|N?'(?:[^']|'')*'|\[(?:[^\]]|\]\])*\]|""(?:[^""]|"""")*""|@@?\w+|[A-Za-z_#][\w$#]*|\d+(?:\.\d+)?(?:[eE][+-]?\d+)?|.",
            RegexOptions.Singleline | RegexOptions.Compiled);
        // INSERT/UPDATE followed by EF's read-back of store-generated columns
        static readonly Regex ReadBack = new Regex(
            @"^(?<dml>\s*(?:INSERT|UPDATE)\b.*?)\s*SELECT\s+(?<cols>[^;]*?)\s+FROM\s+\S+(?:\s+AS\s+\S+)?\s+WHERE\s+@@ROWCOUNT\s*>\s*0\b.*$",
            RegexOptions.Singleline | RegexOptions.IgnoreCase | RegexOptions.Compiled);
        static readonly Regex ProcCall = new Regex(
            @"^\s*(?:EXEC(?:UTE)?\s+)?(?:\[?dbo\]?\.)?\[?(?<name>[A-Za-z_][\w]*)\]?(?:\s+(?<args>@\w+(?:\s*,\s*@\w+)*))?\s*;?\s*$",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);
        static readonly HashSet<string> Keywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            { "SELECT", "INSERT", "UPDATE", "DELETE", "WITH", "VALUES", "BEGIN", "COMMIT", "ROLLBACK", "SET", "SHOW", "TABLE" };
        static readonly HashSet<string> TypeNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "bit", "nvarchar", "varchar", "nchar", "char", "ntext", "text", "xml", "sysname", "datetime", "datetime2", "smalldatetime",
            "datetimeoffset", "date", "time", "uniqueidentifier", "tinyint", "smallint", "int", "bigint", "float", "real", "money",
            "smallmoney", "decimal", "numeric", "varbinary", "binary", "image"
        };

        /// <summary>A bare "Name @a,@b" (or EXEC Name ...) is a call of a stored procedure: returns its name and arguments.</summary>
        public static bool IsProcCall(string sql, out string name, out string args)
        {
            var m = ProcCall.Match(sql);
            name = m.Groups["name"].Value; args = m.Groups["args"].Value;
            return m.Success && !Keywords.Contains(name);
        }

        public static string ToPostgres(string sql) => Cache.GetOrAdd(sql, s => new TSqlRewrite(s).Result);

        sealed class TSqlRewrite
        {
            readonly List<string> t;
            readonly int[] close;
            public readonly string Result;

            public TSqlRewrite(string sql)
            {
                var m = ReadBack.Match(sql);
                if (m.Success)
                    sql = m.Groups["dml"].Value + "\nRETURNING " + Regex.Replace(m.Groups["cols"].Value, @"\[[^\]]+\]\.(?=\[)", "");
                t = Lexer.Matches(sql).Cast<Match>().Select(x => x.Value).ToList();
                close = new int[t.Count];
                var open = new Stack<int>();
                for (int i = 0; i < t.Count; i++)
                    if (t[i] == "(") open.Push(i);
                    else if (t[i] == ")" && open.Count > 0) close[open.Pop()] = i;
                Result = Emit(0, t.Count);
            }

            int Next(int i, int to)
            {
                for (i++; i < to; i++) if (!char.IsWhiteSpace(t[i][0])) return i;
                return -1;
            }

            bool Is(int i, string word) => i >= 0 && string.Equals(t[i], word, StringComparison.OrdinalIgnoreCase);

            static bool IsWord(string s) => char.IsLetter(s[0]) || s[0] == '_';

            // arguments of the call whose "(" is at index open, as [from, to) ranges
            List<int[]> Args(int open)
            {
                var r = new List<int[]>(); int start = open + 1;
                for (int i = start; i < close[open]; i++)
                    if (t[i] == "(") i = close[i];
                    else if (t[i] == ",") { r.Add(new[] { start, i }); start = i + 1; }
                r.Add(new[] { start, close[open] });
                return r;
            }

            string Emit(int[] range) => Emit(range[0], range[1]).Trim();

            string Raw(int[] range) => string.Concat(t.Skip(range[0]).Take(range[1] - range[0])).Trim();

            string Emit(int from, int to)
            {
                var sb = new StringBuilder();
                string limit = null;
                int branch = 0;   // where the current branch of a UNION/EXCEPT/INTERSECT starts in sb
                bool setOp = false;
                for (int i = from; i < to; i++)
                {
                    string s = t[i], u = s.ToUpperInvariant();
                    int n = Next(i, to);
                    if (s == "(" && close[i] > i) { sb.Append('(').Append(Emit(i + 1, close[i])).Append(')'); i = close[i]; continue; }
                    if (IsWord(s) && n >= 0 && t[n] == "(" && close[n] > n)
                    {
                        var a = Args(n);
                        string r = null;
                        switch (u)
                        {
                            case "TOP": limit = Emit(n + 1, close[n]); i = close[n]; continue;
                            case "DATEADD": case "DATEDIFF": case "DATEPART":
                                r = u.ToLowerInvariant() + "('" + Raw(a[0]).ToLowerInvariant() + "', "
                                    + string.Join(", ", a.Skip(1).Select(Emit)) + ")";
                                break;
                            case "CONVERT": r = Convert(a); break;
                            case "COUNT": r = "CAST(COUNT(" + Emit(n + 1, close[n]) + ") AS int)"; break;
                            case "COUNT_BIG": r = "COUNT(" + Emit(n + 1, close[n]) + ")"; break;
                            case "ISNULL": r = "COALESCE(" + Emit(n + 1, close[n]) + ")"; break;
                        }
                        if (r != null) { sb.Append(r); i = close[n]; continue; }
                    }
                    if (u == "AS" && n >= 0 && TypeNames.Contains(t[n]))
                    {
                        int p = Next(n, to), end = n;
                        string args = null;
                        if (p >= 0 && t[p] == "(" && close[p] > p) { args = Raw(new[] { p + 1, close[p] }); end = close[p]; }
                        sb.Append("AS ").Append(MapType(t[n], args));
                        i = end; continue;
                    }
                    if ((u == "CROSS" || u == "OUTER") && Is(n, "APPLY"))
                    {
                        int p = Next(n, to);
                        if (u == "CROSS" || p < 0 || t[p] != "(") { sb.Append(u == "CROSS" ? "CROSS JOIN LATERAL" : "LEFT JOIN LATERAL"); i = n; continue; }
                        int asKw = Next(close[p], to), alias = Next(asKw, to);
                        sb.Append("LEFT JOIN LATERAL (").Append(Emit(p + 1, close[p])).Append(") AS ").Append(Token(t[alias])).Append(" ON TRUE");
                        i = alias; continue;
                    }
                    if (u == "UNION" || u == "EXCEPT" || u == "INTERSECT")
                    {
                        EndBranch(sb, branch, ref limit, true);
                        sb.Append(s);
                        if (Is(n, "ALL")) { sb.Append(" ALL"); i = n; }
                        branch = sb.Length; setOp = true; continue;
                    }
                    if (u == "ASC" || u == "DESC") { sb.Append(u == "ASC" ? "ASC NULLS FIRST" : "DESC NULLS LAST"); continue; }  // SQL Server's NULL order
                    if (s == "[dbo]" && n >= 0 && t[n] == ".") { i = n; continue; }
                    if (u == "INSERT" && !Is(n, "INTO")) { sb.Append("INSERT INTO"); continue; }
                    if (u == "DELETE" && !Is(n, "FROM")) { sb.Append("DELETE FROM"); continue; }
                    // ILIKE always ignores case, whereas SQL Server's LIKE follows the column's
                    // collation. PostgreSQL also has no [a-z] bracket classes in patterns, which
                    // T-SQL LIKE supports.
                    if (u == "LIKE") { sb.Append("ILIKE"); continue; }   // SQL Server's usual collation is case-insensitive
                    sb.Append(Token(s));
                }
                EndBranch(sb, branch, ref limit, setOp);
                return sb.ToString();
            }

            // TOP (n) becomes LIMIT n at the end of its SELECT; a branch of a set operation is put in parentheses for it
            static void EndBranch(StringBuilder sb, int branch, ref string limit, bool wrap)
            {
                if (limit == null) return;
                if (!wrap) { sb.Append(" LIMIT ").Append(limit); limit = null; return; }
                string text = sb.ToString(branch, sb.Length - branch), body = text.TrimEnd();
                sb.Length = branch;
                sb.Append(" (").Append(body.TrimStart()).Append(" LIMIT ").Append(limit).Append(')').Append(text.Substring(body.Length));
                limit = null;
            }

            string Convert(List<int[]> a)
            {
                int p = Next(a[0][0] - 1, a[0][1]);
                string type = t[p], targs = null;
                int q = Next(p, a[0][1]);
                if (q >= 0 && t[q] == "(") targs = Raw(new[] { q + 1, close[q] });
                string e = Emit(a[1]), style = a.Count > 2 ? Raw(a[2]) : null;
                // Only style 102 is honoured. Any other CONVERT style, such as one giving
                // dd/mm/yyyy, is dropped, and the value is cast plainly with PostgreSQL's own text
                // format.
                if (style == "102")   // yyyy.mm.dd: EF's TruncateTime
                    return type.IndexOf("char", StringComparison.OrdinalIgnoreCase) >= 0 ? "to_char(" + e + ", 'YYYY.MM.DD')"
                        : "CAST(to_timestamp(" + e + ", 'YYYY.MM.DD') AS " + MapType(type, targs) + ")";
                return "CAST(" + e + " AS " + MapType(type, targs) + ")";
            }

            static string Token(string s)
            {
                if (s[0] == '[') return "\"" + s.Substring(1, s.Length - 2).Replace("]]", "]").Replace("\"", "\"\"") + "\"";
                if (s.Length > 1 && (s[0] == 'N' || s[0] == 'n') && s[1] == '\'') return s.Substring(1);
                return s;
            }
        }

        internal static string MapType(string name, string args)
        {
            bool max = args == null || args.Equals("max", StringComparison.OrdinalIgnoreCase);
            switch (name.ToLowerInvariant())
            {
                case "bit": return "boolean";
                case "nvarchar": case "varchar": return max ? "text" : "varchar(" + args + ")";
                case "nchar": case "char": return max ? "text" : "char(" + args + ")";
                case "ntext": case "text": case "xml": case "sysname": return "text";
                // PostgreSQL's timestamp keeps microseconds. SQL Server's datetime rounds to about
                // 1/300 s and smalldatetime to the minute, so stored values can differ in their
                // last digits.
                case "datetime": case "datetime2": case "smalldatetime": return "timestamp";
                case "datetimeoffset": return "timestamptz";
                case "time": return "time";
                case "uniqueidentifier": return "uuid";
                case "tinyint": return "smallint";
                // Any float becomes double precision, even float(n) with n up to 24, which SQL
                // Server stores as a 4-byte real.
                case "float": return "double precision";
                case "money": case "smallmoney": return "numeric(19,4)";
                case "varbinary": case "binary": case "image": return "bytea";
                default: return args == null ? name : name + "(" + args + ")";
            }
        }
    }
}
