// Stand-in for SQL Server: speaks TDS over SQLite. Listens on 127.0.0.1 at the port given first on
// the command line and stores into the SQLite file given second; each client connection gets its
// own session (and its own SQLite connection, so @@IDENTITY stays per session).
// Usage: mono SqlServer.exe PORT DATAFILE
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlServerStandIn
{
  static class Program
  {
    static int Main(string[] args)
    {
      if (args.Length != 2)
      {
        Console.Error.WriteLine("usage: mono SqlServer.exe PORT DATAFILE");
        return 2;
      }
      var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
      listener.Start();
      Console.WriteLine("SQL Server stand-in on 127.0.0.1," + args[0] + ", data in " + args[1]);
      while (true)
      {
        TcpClient client = listener.AcceptTcpClient();
        new Thread(() => new TdsSession(client, args[1]).Run()) { IsBackground = true }.Start();
      }
    }
  }
}
