// Stand-in for SQL Server Compact's System.Data.SqlServerCe over SQLite: fills a table through
// Mono.Data.Sqlite's adapter.
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeDataAdapter
    {
        readonly SqliteDataAdapter inner;

        public SqlCeDataAdapter(string selectCommandText, SqlCeConnection selectConnection)
        {
            inner = new SqliteDataAdapter(SqlCeCommand.ToSqlite(selectCommandText), selectConnection.Inner);
        }

        public int Fill(DataTable dataTable) => inner.Fill(dataTable);
    }
}
