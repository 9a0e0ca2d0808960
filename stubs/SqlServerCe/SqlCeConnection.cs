// Stand-in for SQL Server Compact's System.Data.SqlServerCe over SQLite: the connection string's
// "Data Source" names the database file, which SQLite opens (and creates when missing).
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeConnection : IDisposable
    {
        internal readonly SqliteConnection Inner;

        public SqlCeConnection(string connectionString)
        {
            var given = new DbConnectionStringBuilder { ConnectionString = connectionString };
            Inner = new SqliteConnection("Data Source=" + given["Data Source"]);
        }

        public ConnectionState State => Inner.State;

        public void Open() => Inner.Open();

        public void Close() => Inner.Close();

        public DataTable GetSchema(string collectionName, string[] restrictionValues) => Inner.GetSchema(collectionName, restrictionValues);

        public void Dispose() => Inner.Dispose();
    }
}
