namespace QuaviZo.sources
{
    public partial class masterTVTClass
    {
        /// <summary>
        /// Values of typeDB: helper.connectToDatabases sets 1 for the SQL Server Compact file
        /// (.sdf) and 2 for SQL Server. TVToolsLocalDatabase dispatches on them.
        /// </summary>
        public const int TYPEDB_SQLCE = 1;
        public const int TYPEDB_SQL = 2;
    }
}
