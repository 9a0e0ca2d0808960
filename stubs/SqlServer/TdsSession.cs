// Stand-in for SQL Server speaking TDS over SQLite: one client connection. It answers PRELOGIN
// (no encryption), LOGIN7, SQL batches and sp_executesql RPCs (how SqlCommand sends parameters),
// runs the statements on SQLite and answers with COLMETADATA/ROW/DONE tokens, or an ERROR token
// that makes the client raise SqlException.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Text;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
  class TdsSession
  {
    enum Kind { Int, BigInt, Bit, Float, DateTime, Text, Binary }

    // Latin1_General, case-insensitive (LCID 0x0409, sort id 52: code page 1252).
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    static readonly DateTime Epoch = new DateTime(1900, 1, 1);

    readonly TcpClient client;
    readonly Stream net;
    readonly string dataFile;
    readonly MemoryStream output = new MemoryStream();
    readonly BinaryWriter w;
    SqliteConnection db;
    string catalog = "master";

    public TdsSession(TcpClient client, string dataFile)
    {
      this.client = client;
      client.NoDelay = true;
      net = client.GetStream();
      this.dataFile = dataFile;
      w = new BinaryWriter(output, Encoding.Unicode);
    }

    public void Run()
    {
      try
      {
        byte type;
        byte[] message;
        while ((message = ReadMessage(out type)) != null)
        {
          var r = new BinaryReader(new MemoryStream(message), Encoding.Unicode);
          try
          {
            // Only these five message types are answered. Any other gets an error token where SQL
            // Server would act on it, such as the transaction-manager request that SqlTransaction
            // sends to begin or commit.
            if (type == 0x12) PreLogin();
            else if (type == 0x10) Login(message);
            else if (type == 0x01) Batch(message, r);
            else if (type == 0x03) Rpc(message, r);
            else if (type == 0x06) Done(0xFD, 0x20, 0, 0);
            else throw new NotSupportedException("TDS message type " + type + " is not supported by the stand-in");
          }
          catch (Exception e) when (!(e is IOException))
          {
            w.Flush();
            output.SetLength(0);
            Error(e.Message);
            Done(type == 0x03 ? (byte)0xFE : (byte)0xFD, 0x02, 0, 0);
          }
          Send();
        }
      }
      catch (IOException) { }
      catch (Exception e) { Console.Error.WriteLine(e); }
      finally
      {
        if (db != null) db.Dispose();
        client.Close();
      }
    }

    byte[] ReadMessage(out byte type)
    {
      var message = new MemoryStream();
      byte[] header = new byte[8];
      type = 0;
      while (true)
      {
        if (!ReadFully(header)) return null;
        type = header[0];
        byte[] payload = new byte[((header[2] << 8) | header[3]) - 8];
        if (!ReadFully(payload)) return null;
        message.Write(payload, 0, payload.Length);
        if ((header[1] & 0x01) != 0) return message.ToArray();
      }
    }

    bool ReadFully(byte[] buffer)
    {
      for (int done = 0, n; done < buffer.Length; done += n)
        if ((n = net.Read(buffer, done, buffer.Length - done)) == 0) return false;
      return true;
    }

    // Sends what was written as tabular-result packets of at most 4096 bytes, the smallest size a
    // client may use, in one write (a header written apart waits on the client's delayed ACK).
    void Send()
    {
      w.Flush();
      byte[] data = output.ToArray();
      output.SetLength(0);
      var packets = new MemoryStream();
      int at = 0;
      byte id = 1;
      do
      {
        int n = Math.Min(4096 - 8, data.Length - at);
        byte last = (byte)(at + n == data.Length ? 1 : 0);
        packets.Write(new byte[] { 0x04, last, (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0x33, id++, 0 }, 0, 8);
        packets.Write(data, at, n);
        at += n;
      } while (at < data.Length);
      net.Write(packets.GetBuffer(), 0, (int)packets.Length);
    }

    void PreLogin()
    {
      // Options VERSION, ENCRYPTION (not supported), INSTOPT and MARS, then their data.
      w.Write(new byte[] { 0x00, 0, 21, 0, 6, 0x01, 0, 27, 0, 1, 0x02, 0, 28, 0, 1, 0x04, 0, 29, 0, 1, 0xFF });
      w.Write(new byte[] { 11, 0, 0, 0, 0, 0, 0x02, 0x00, 0x00 });
    }

    /// <summary>
    /// Unlike SQL Server, no user name or password is read or checked, so every LOGIN7 is accepted.
    /// </summary>
    void Login(byte[] login)
    {
      int packetSize = BitConverter.ToInt32(login, 8);
      int at = BitConverter.ToUInt16(login, 68), length = BitConverter.ToUInt16(login, 70);
      // The database named here only sets the catalog the session reports. Every database shares
      // the one SQLite file, and a name that does not exist is not refused as it would be by SQL
      // Server.
      if (length > 0) catalog = Encoding.Unicode.GetString(login, at, length * 2);
      db = new SqliteConnection("Data Source=" + dataFile);
      db.Open();
      using (var pragma = new SqliteCommand("PRAGMA busy_timeout = 10000", db)) pragma.ExecuteNonQuery();

      // ENVCHANGE: database, collation, language, packet size; then LOGINACK (TDS 7.4, version 11).
      Token(0xE3, b => { b.Write((byte)1); BVarChar(b, catalog); BVarChar(b, "master"); });
      Token(0xE3, b => { b.Write((byte)7); b.Write((byte)5); b.Write(Collation); b.Write((byte)0); });
      Token(0xE3, b => { b.Write((byte)2); BVarChar(b, "us_english"); BVarChar(b, ""); });
      Token(0xE3, b => { b.Write((byte)4); BVarChar(b, packetSize.ToString(CultureInfo.InvariantCulture)); BVarChar(b, "4096"); });
      Token(0xAD, b => { b.Write(new byte[] { 1, 0x74, 0x00, 0x00, 0x04 }); BVarChar(b, "SQL Server stand-in"); b.Write(new byte[] { 11, 0, 0, 0 }); });
      Done(0xFD, 0, 0, 0);
    }

    // A token whose body is preceded by its length.
    void Token(byte token, Action<BinaryWriter> write)
    {
      var body = new MemoryStream();
      write(new BinaryWriter(body, Encoding.Unicode));
      w.Write(token);
      w.Write((ushort)body.Length);
      w.Write(body.ToArray());
    }

    static void BVarChar(BinaryWriter b, string s)
    {
      b.Write((byte)s.Length);
      b.Write(Encoding.Unicode.GetBytes(s));
    }

    static string ReadBVarChar(BinaryReader r)
    {
      return Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
    }

    // Skips the ALL_HEADERS that open a batch or an RPC; returns where the rest starts.
    static int SkipHeaders(BinaryReader r)
    {
      r.BaseStream.Position = r.ReadInt32();
      return (int)r.BaseStream.Position;
    }

    void Batch(byte[] message, BinaryReader r)
    {
      int at = SkipHeaders(r);
      Execute(Encoding.Unicode.GetString(message, at, message.Length - at), new List<KeyValuePair<string, object>>(), false);
    }

    // sp_executesql: the statement, the declaration of the parameters (the types also come with
    // each value), then the values.
    void Rpc(byte[] message, BinaryReader r)
    {
      SkipHeaders(r);
      ushort nameLength = r.ReadUInt16();
      bool executeSql = nameLength == 0xFFFF ? r.ReadUInt16() == 10
        : string.Equals(Encoding.Unicode.GetString(r.ReadBytes(nameLength * 2)), "sp_executesql", StringComparison.OrdinalIgnoreCase);
      r.ReadUInt16();
      // SQL Server runs any stored procedure sent by RPC; here any other procedure name gets an
      // error.
      if (!executeSql) throw new NotSupportedException("only sp_executesql is supported by the stand-in");
      string sql = null;
      var parameters = new List<KeyValuePair<string, object>>();
      // A byte of 0x80 or more where a parameter would start separates the RPCs of a batch,
      // which SqlCommand does not send.
      for (int i = 0; r.BaseStream.Position < r.BaseStream.Length && message[r.BaseStream.Position] < 0x80; i++)
      {
        string name = ReadBVarChar(r);
        r.ReadByte();
        object value = ReadValue(r);
        if (i == 0) sql = (string)value;
        else if (i > 1) parameters.Add(new KeyValuePair<string, object>(name, value));
      }
      Execute(sql, parameters, true);
    }

    // A parameter's TYPE_INFO and value, as SQLite stores it: integers as long, datetime as text
    // 'yyyy-MM-dd HH:mm:ss.fff' (so that it sorts and compares), NULL as DBNull.
    static object ReadValue(BinaryReader r)
    {
      byte type = r.ReadByte();
      switch (type)
      {
        case 0x26: case 0x68: case 0x6D: case 0x6F:
          {
            r.ReadByte();
            byte[] v = r.ReadBytes(r.ReadByte());
            if (v.Length == 0) return DBNull.Value;
            if (type == 0x68) return v[0] != 0 ? 1L : 0L;
            if (type == 0x6D) return v.Length == 4 ? BitConverter.ToSingle(v, 0) : BitConverter.ToDouble(v, 0);
            if (type == 0x6F)
              return (v.Length == 4 ? Epoch.AddDays(BitConverter.ToUInt16(v, 0)).AddMinutes(BitConverter.ToUInt16(v, 2))
                : Epoch.AddDays(BitConverter.ToInt32(v, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(v, 4) * 10 / 3.0)))
                .ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
            return v.Length == 1 ? v[0] : v.Length == 2 ? BitConverter.ToInt16(v, 0) : v.Length == 4 ? BitConverter.ToInt32(v, 0) : BitConverter.ToInt64(v, 0);
          }
        case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
          {
            ushort max = r.ReadUInt16();
            if (type != 0xA5 && type != 0xAD) r.ReadBytes(5);
            byte[] v;
            if (max == 0xFFFF) v = ReadPlp(r);
            else { ushort length = r.ReadUInt16(); v = length == 0xFFFF ? null : r.ReadBytes(length); }
            return Decode(type, v);
          }
        case 0x63: case 0x23: case 0x22:
          {
            r.ReadInt32();
            if (type != 0x22) r.ReadBytes(5);
            int length = r.ReadInt32();
            return Decode(type, length == -1 ? null : r.ReadBytes(length));
          }
        default:
          // Parameter types that SQL Server accepts but that are not listed above, such as decimal
          // or uniqueidentifier, end the request with an error here.
          throw new NotSupportedException("parameter type 0x" + type.ToString("X2") + " is not supported by the stand-in");
      }
    }

    static byte[] ReadPlp(BinaryReader r)
    {
      if (r.ReadUInt64() == ulong.MaxValue) return null;
      var v = new MemoryStream();
      for (int chunk; (chunk = r.ReadInt32()) != 0; ) v.Write(r.ReadBytes(chunk), 0, chunk);
      return v.ToArray();
    }

    static object Decode(byte type, byte[] v)
    {
      if (v == null) return DBNull.Value;
      if (type == 0xE7 || type == 0xEF || type == 0x63) return Encoding.Unicode.GetString(v);
      if (type == 0xA7 || type == 0xAF || type == 0x23) return Encoding.GetEncoding(1252).GetString(v);
      return v;
    }

    // Runs each statement of the batch in turn; the first error ends the batch.
    void Execute(string sql, List<KeyValuePair<string, object>> parameters, bool rpc)
    {
      byte doneToken = rpc ? (byte)0xFF : (byte)0xFD;
      ushort status = 0;
      w.Flush();
      long mark = output.Length;
      try
      {
        foreach (string statement in TSql.Split(sql ?? ""))
        {
          w.Flush();
          mark = output.Length;
          string sqlite = TSql.ToSqlite(statement, catalog);
          if (sqlite == null) continue;
          using (var command = new SqliteCommand(sqlite, db))
          {
            foreach (var p in parameters) command.Parameters.AddWithValue(p.Key, p.Value);
            using (SqliteDataReader reader = command.ExecuteReader())
            {
              if (reader.FieldCount > 0) Rows(reader, doneToken);
              else
              {
                string verb = statement.TrimStart().Split(' ', '\t', '\r', '\n')[0].ToUpperInvariant();
                ushort curCmd = (ushort)(verb == "INSERT" ? 0xC3 : verb == "DELETE" ? 0xC4 : verb == "UPDATE" ? 0xC5 : 0);
                Done(doneToken, (ushort)(curCmd != 0 ? 0x11 : 0x01), curCmd, curCmd != 0 ? reader.RecordsAffected : 0);
              }
            }
          }
        }
      }
      catch (Exception e)
      {
        // What the failed statement had written so far is dropped.
        w.Flush();
        output.SetLength(mark);
        Error(e is SqliteException ? e.Message.Substring(e.Message.IndexOf('\n') + 1) : e.Message);
        status = 0x02;
      }
      Done(rpc ? (byte)0xFE : (byte)0xFD, status, 0, 0);
    }

    // Number 50000, state 1, class 16 (a user error: SqlClient throws SqlException), line 1.
    void Error(string text)
    {
      // SQL Server gives each error its own number and severity. Here every error, whatever its
      // cause, is number 50000 and class 16, so a caller testing SqlException.Number for a
      // particular error never matches.
      Token(0xAA, b =>
      {
        b.Write(50000);
        b.Write(new byte[] { 1, 16 });
        b.Write((ushort)text.Length);
        b.Write(Encoding.Unicode.GetBytes(text));
        BVarChar(b, "SqlServer");
        BVarChar(b, "");
        b.Write(1);
      });
    }

    void Done(byte token, ushort status, ushort curCmd, long count)
    {
      w.Write(token);
      w.Write(status);
      w.Write(curCmd);
      w.Write(count);
    }

    // A result set: all rows are read first, so that the column types can follow the declared
    // types (or, for an expression, the values) and a failure leaves no half-sent set.
    void Rows(SqliteDataReader reader, byte doneToken)
    {
      int n = reader.FieldCount;
      var rows = new List<object[]>();
      while (reader.Read())
      {
        var row = new object[n];
        for (int i = 0; i < n; i++) row[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
        rows.Add(row);
      }
      var kinds = new Kind[n];
      w.Write((byte)0x81);
      w.Write((ushort)n);
      for (int i = 0; i < n; i++)
      {
        kinds[i] = KindOf(reader.GetDataTypeName(i), rows, i);
        w.Write(0);
        w.Write((ushort)0x0001);
        switch (kinds[i])
        {
          case Kind.Int: w.Write(new byte[] { 0x26, 4 }); break;
          case Kind.BigInt: w.Write(new byte[] { 0x26, 8 }); break;
          case Kind.Bit: w.Write(new byte[] { 0x68, 1 }); break;
          case Kind.Float: w.Write(new byte[] { 0x6D, 8 }); break;
          case Kind.DateTime: w.Write(new byte[] { 0x6F, 8 }); break;
          // Every text column is described as nvarchar(max) and every binary one as
          // varbinary(max), whatever length was declared, where SQL Server reports the declared
          // type and length.
          case Kind.Text: w.Write(new byte[] { 0xE7, 0xFF, 0xFF }); w.Write(Collation); break;
          case Kind.Binary: w.Write(new byte[] { 0xA5, 0xFF, 0xFF }); break;
        }
        BVarChar(w, reader.GetName(i));
      }
      foreach (object[] row in rows)
      {
        w.Write((byte)0xD1);
        for (int i = 0; i < n; i++) Value(kinds[i], row[i]);
      }
      Done(doneToken, 0x11, 0xC1, rows.Count);
    }

    static Kind KindOf(string declared, List<object[]> rows, int i)
    {
      string d = (declared ?? "").ToUpperInvariant();
      if (d.Contains("BIGINT")) return Kind.BigInt;
      if (d.Contains("INT")) return Kind.Int;
      if (d.StartsWith("BIT") || d.Contains("BOOL")) return Kind.Bit;
      if (d.Contains("FLOAT") || d.Contains("REAL") || d.Contains("DOUB")) return Kind.Float;
      if (d.Contains("DATE") || d.Contains("TIME")) return Kind.DateTime;
      if (d.Contains("CHAR") || d.Contains("TEXT")) return Kind.Text;
      if (d.Contains("IMAGE") || d.Contains("BINARY") || d.Contains("BLOB")) return Kind.Binary;
      // An expression: the kind of its values.
      Kind kind = Kind.Int;
      foreach (object[] row in rows)
      {
        object v = row[i];
        if (v == null) continue;
        if (v is long || v is int) { if (Convert.ToInt64(v) != (int)Convert.ToInt64(v)) return Kind.BigInt; }
        else return v is double ? Kind.Float : v is byte[] ? Kind.Binary : v is DateTime ? Kind.DateTime : v is bool ? Kind.Bit : Kind.Text;
      }
      return kind;
    }

    void Value(Kind kind, object v)
    {
      if (kind == Kind.Text || kind == Kind.Binary)
      {
        if (v == null) { w.Write(ulong.MaxValue); return; }
        byte[] data = kind == Kind.Binary ? (byte[])v : Encoding.Unicode.GetBytes(Convert.ToString(v, CultureInfo.InvariantCulture));
        w.Write((ulong)data.Length);
        if (data.Length > 0) { w.Write(data.Length); w.Write(data); }
        w.Write(0);
        return;
      }
      if (v == null) { w.Write((byte)0); return; }
      switch (kind)
      {
        case Kind.Int: w.Write((byte)4); w.Write(Convert.ToInt32(v)); break;
        case Kind.BigInt: w.Write((byte)8); w.Write(Convert.ToInt64(v)); break;
        case Kind.Bit: w.Write((byte)1); w.Write((byte)(Convert.ToBoolean(v) ? 1 : 0)); break;
        case Kind.Float: w.Write((byte)8); w.Write(Convert.ToDouble(v)); break;
        case Kind.DateTime:
          DateTime t = Convert.ToDateTime(v, CultureInfo.InvariantCulture);
          w.Write((byte)8);
          w.Write((t.Date - Epoch).Days);
          w.Write((uint)Math.Round(t.TimeOfDay.TotalMilliseconds * 0.3));
          break;
      }
    }
  }
}
