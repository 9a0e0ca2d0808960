// Stand-in for SQL Server speaking TDS over SQLite: turns the T-SQL forms the project's own SQL
// uses into SQLite's dialect. Bracketed names, WHERE clauses and the rest already mean the same in
// both and pass unchanged.
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
  static class TSql
  {
    const RegexOptions I = RegexOptions.IgnoreCase;

    /// Splits a batch at the semicolons that stand outside quotes and brackets; drops -- comments.
    public static List<string> Split(string sql)
    {
      var statements = new List<string>();
      var current = new StringBuilder();
      char close = '\0';
      for (int i = 0; i < sql.Length; i++)
      {
        char c = sql[i];
        if (close != '\0') { if (c == close) close = '\0'; }
        else if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
        {
          while (i < sql.Length && sql[i] != '\n') i++;
          current.Append('\n');
          continue;
        }
        else if (c == '\'') close = '\'';
        else if (c == '[') close = ']';
        else if (c == ';')
        {
          if (current.ToString().Trim().Length > 0) statements.Add(current.ToString());
          current.Clear();
          continue;
        }
        current.Append(c);
      }
      if (current.ToString().Trim().Length > 0) statements.Add(current.ToString());
      return statements;
    }

    /// One T-SQL statement in SQLite's dialect, or null for a session option (SET ...), which
    /// SQLite has no use for. catalog is the database named at login, as INFORMATION_SCHEMA gives it.
    public static string ToSqlite(string statement, string catalog)
    {
      // String literals are set aside so that no rewrite touches their text.
      var literals = new List<string>();
      string s = Regex.Replace(statement, "'(?:[^']|'')*'", m => { literals.Add(m.Value); return "\u0001" + (literals.Count - 1) + "\u0002"; });

      if (Regex.IsMatch(s, @"^\s*SET\s", I)) return null;
      s = Regex.Replace(s, @"@@IDENTITY\b", "last_insert_rowid()", I);
      // A number ends where a keyword starts ("roomId=5AND (..."): SQLite wants a space there.
      s = Regex.Replace(s, @"(?<![\w.@])(\d+)(?=(AND|OR)\b)", "$1 ", I);
      // CONVERT(date, x) is the day of x, compared as a datetime at midnight.
      s = Regex.Replace(s, @"\bCONVERT\s*\(\s*date\s*,", "strftime('%Y-%m-%d 00:00:00.000',", I);
      Match top = Regex.Match(s, @"^(\s*SELECT\s+(?:DISTINCT\s+)?)TOP\s*\(?\s*(\d+)\s*\)?\s+", I);
      if (top.Success) s = top.Groups[1].Value + s.Substring(top.Length) + " LIMIT " + top.Groups[2].Value;
      if (Regex.IsMatch(s, @"^\s*(CREATE|ALTER)\s+TABLE\b", I))
      {
        s = Regex.Replace(s, @"\bIDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)\s*PRIMARY\s+KEY", "PRIMARY KEY AUTOINCREMENT", I);
        // SQL Server's default collation ignores case; so do the stand-in's text columns.
        s = Regex.Replace(s, @"\bN?VARCHAR\s*\(\s*\d+\s*\)", "$0 COLLATE NOCASE", I);
      }
      // UPDATE t SET t.[c]=... : SQLite takes no table name before the columns of an UPDATE.
      Match update = Regex.Match(s, @"^\s*UPDATE\s+(\[[^\]]+\]|\w+)\s+SET\s", I);
      if (update.Success)
      {
        string table = update.Groups[1].Value.Trim('[', ']');
        s = update.Value + Regex.Replace(s.Substring(update.Length), @"(?<![\w\].])(\[" + Regex.Escape(table) + @"\]|\b" + Regex.Escape(table) + @")\s*\.\s*(?=[\[\w])", "", I);
      }
      // The "Tables" schema collection reads INFORMATION_SCHEMA.TABLES.
      s = Regex.Replace(s, @"\bINFORMATION_SCHEMA\s*\.\s*TABLES\b", "(SELECT '" + catalog.Replace("'", "''")
        + "' AS TABLE_CATALOG, 'dbo' AS TABLE_SCHEMA, name COLLATE NOCASE AS TABLE_NAME, 'BASE TABLE' AS TABLE_TYPE"
        + " FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite!_%' ESCAPE '!')", I);

      return Regex.Replace(s, "\u0001(\\d+)\u0002", m => literals[int.Parse(m.Groups[1].Value)]);
    }
  }
}
