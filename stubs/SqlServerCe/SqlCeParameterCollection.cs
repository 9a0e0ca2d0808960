// Stand-in for SQL Server Compact's System.Data.SqlServerCe over SQLite: parameters go straight
// into the Mono.Data.Sqlite command's own collection; SQLite binds them by name, or by position
// for the "?" placeholders.
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeParameterCollection
    {
        readonly SqliteParameterCollection inner;

        internal SqlCeParameterCollection(SqliteParameterCollection inner) => this.inner = inner;

        public SqlCeParameter Add(string parameterName, SqlDbType dbType) => Add(parameterName, dbType, 0);

        public SqlCeParameter Add(string parameterName, SqlDbType dbType, int size)
        {
            var p = new SqliteParameter(parameterName) { Size = size };
            inner.Add(p);
            return new SqlCeParameter(p);
        }

        public SqlCeParameter AddWithValue(string parameterName, object value)
        {
            var p = Add(parameterName, SqlDbType.Variant);
            p.Value = value;
            return p;
        }
    }

    public sealed class SqlCeParameter
    {
        readonly SqliteParameter inner;

        internal SqlCeParameter(SqliteParameter inner) => this.inner = inner;

        public object Value
        {
            get => inner.Value;
            set => inner.Value = value;
        }
    }
}
