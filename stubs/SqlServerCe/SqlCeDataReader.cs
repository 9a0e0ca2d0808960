// Stand-in for SQL Server Compact's System.Data.SqlServerCe over SQLite: reads the rows of a
// Mono.Data.Sqlite reader.
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// Unlike SQL Server Compact's reader, only these members exist, each passed to SQLite's.
    /// </summary>
    public sealed class SqlCeDataReader : IDisposable
    {
        readonly SqliteDataReader inner;

        internal SqlCeDataReader(SqliteDataReader inner) => this.inner = inner;

        public int FieldCount => inner.FieldCount;

        public object this[string name] => inner[name];

        public bool Read() => inner.Read();

        public bool IsDBNull(int i) => inner.IsDBNull(i);

        public int GetInt32(int i) => inner.GetInt32(i);

        public string GetString(int i) => inner.GetString(i);

        public DateTime GetDateTime(int i) => inner.GetDateTime(i);

        public bool GetBoolean(int i) => inner.GetBoolean(i);

        public void Close() => inner.Close();

        public void Dispose() => inner.Dispose();
    }
}
