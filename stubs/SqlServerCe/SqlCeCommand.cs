// Stand-in for SQL Server Compact's System.Data.SqlServerCe over SQLite: runs the command on
// Mono.Data.Sqlite, rewriting the SQL Server Compact forms the callers use into SQLite's.
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// Unlike SQL Server Compact's command, whose engine reads its own syntax, this stub rewrites
    /// the text into SQLite's at each Execute call.
    /// </summary>
    public sealed class SqlCeCommand : IDisposable
    {
        readonly SqliteCommand inner = new SqliteCommand();
        SqlCeConnection connection;

        public SqlCeCommand(string commandText)
        {
            CommandText = commandText;
            Parameters = new SqlCeParameterCollection(inner.Parameters);
        }

        public string CommandText { get; set; }

        public SqlCeParameterCollection Parameters { get; }

        public SqlCeConnection Connection
        {
            get => connection;
            set { connection = value; inner.Connection = value?.Inner; }
        }

        public int ExecuteNonQuery() => Prepared().ExecuteNonQuery();

        public object ExecuteScalar() => Prepared().ExecuteScalar();

        public SqlCeDataReader ExecuteReader() => new SqlCeDataReader(Prepared().ExecuteReader());

        public SqlCeDataReader ExecuteReader(CommandBehavior behavior) => new SqlCeDataReader(Prepared().ExecuteReader(behavior));

        public void Dispose() => inner.Dispose();

        SqliteCommand Prepared()
        {
            inner.CommandText = ToSqlite(CommandText);
            return inner;
        }

        /// <summary>
        /// Only text starting SELECT [DISTINCT] TOP is changed, so "SELECT TOP 5 a FROM t" becomes
        /// "SELECT a FROM t LIMIT 5;".
        /// </summary>
        static readonly Regex top = new Regex(@"^(\s*SELECT\s+(?:DISTINCT\s+)?)TOP\s*\(?\s*(\d+)\s*\)?\s*(.*?)\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        static readonly Regex identity = new Regex(@"\bIDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)\s*PRIMARY\s+KEY", RegexOptions.IgnoreCase);
        static readonly Regex qualifiedSet = new Regex(@"((?:\bSET|,)\s*)(?:\[[^\]]+\]|\w+)\.((?:\[[^\]]+\]|\w+)\s*=)", RegexOptions.IgnoreCase);

        // SELECT TOP n ... -> SELECT ... LIMIT n; @@IDENTITY -> last_insert_rowid(); an IDENTITY
        // primary key -> SQLite's autoincrementing rowid key; UPDATE ... SET T.[col]= -> SET [col]=.
        internal static string ToSqlite(string sql)
        {
            sql = top.Replace(sql, "$1$3 LIMIT $2;");
            sql = Regex.Replace(sql, "@@IDENTITY", "last_insert_rowid()", RegexOptions.IgnoreCase);
            sql = identity.Replace(sql, "PRIMARY KEY AUTOINCREMENT");
            if (Regex.IsMatch(sql, @"^\s*UPDATE\b", RegexOptions.IgnoreCase))
                sql = qualifiedSet.Replace(sql, "$1$2");
            return sql;
        }
    }
}
