// Stand-in for the social network's servers the feed jobs call (getInstagram's
// https://graph.instagram.com/me/media?... and the picture URLs the feed names, on *.cdninstagram.com):
// they can't be had here. An HTTPS server on 127.0.0.1 at PORT, with the certificate of PFXFILE
// (made by make-cert.sh, whose CA is trusted on this machine); the licence servers' stand-in
// (stubs/LicenceServer), the proxy of the code's outside calls, tunnels the CONNECTs to these hosts here.
// It answers a request for https://HOST/PATH?QUERY with the file DATADIR/HOST/PATH (query ignored),
// as a test or a try put it there, with the status in DATADIR/HOST/PATH.status if that file exists
// (200 otherwise), and 404 when there is no such file.
// Usage: mono SocialFeed.exe PORT DATADIR PFXFILE
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

namespace SocialFeedStandIn
{
  static class Program
  {
    static string dataDir;
    static X509Certificate2 certificate;

    static int Main(string[] args)
    {
      if (args.Length != 3)
      {
        Console.Error.WriteLine("usage: mono SocialFeed.exe PORT DATADIR PFXFILE");
        return 2;
      }
      dataDir = args[1];
      certificate = new X509Certificate2(args[2], "");
      var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
      listener.Start();
      Console.WriteLine("Social network stand-in (https) on 127.0.0.1:" + args[0] + ", answering from " + dataDir);
      while (true)
      {
        TcpClient client = listener.AcceptTcpClient();
        new Thread(() => Serve(client)) { IsBackground = true }.Start();
      }
    }

    static void Serve(TcpClient client)
    {
      try
      {
        using (client)
        using (var s = new SslStream(client.GetStream()))
        {
          s.AuthenticateAsServer(certificate, false, SslProtocols.Tls12, false);
          string[] request = ReadLine(s).Split(' ');
          string host = "";
          for (string h = ReadLine(s); h != ""; h = ReadLine(s))
          {
            int colon = h.IndexOf(':');
            if (colon != -1 && h.Substring(0, colon).Trim().ToLowerInvariant() == "host") host = h.Substring(colon + 1).Trim().Split(':')[0].ToLowerInvariant();
          }
          string path = request.Length < 2 ? "/" : request[1];
          int query = path.IndexOf('?');
          if (query != -1) path = path.Substring(0, query);
          path = Uri.UnescapeDataString(path);
          string file = Path.Combine(dataDir, host) + path.Replace('/', Path.DirectorySeparatorChar);
          int status = 404;
          byte[] body = new byte[0];
          if (host != "" && !path.Contains("..") && File.Exists(file))
          {
            status = File.Exists(file + ".status") ? int.Parse(File.ReadAllText(file + ".status").Trim()) : 200;
            body = File.ReadAllBytes(file);
          }
          Console.WriteLine(request[0] + " https://" + host + path + " " + status);
          Write(s, "HTTP/1.1 " + status + " " + (status == 200 ? "OK" : status == 404 ? "Not Found" : "Error") + "\r\nContent-Type: application/octet-stream\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
          s.Write(body, 0, body.Length);
          s.Flush();
        }
      }
      catch (Exception e)
      {
        Console.Error.WriteLine("social network stand-in: " + e.Message);
      }
    }

    static string ReadLine(Stream s)
    {
      var line = new StringBuilder();
      for (int c = s.ReadByte(); c != -1 && c != '\n'; c = s.ReadByte())
      {
        if (c != '\r') line.Append((char)c);
      }
      return line.ToString();
    }

    static void Write(Stream s, string text)
    {
      byte[] b = Encoding.ASCII.GetBytes(text);
      s.Write(b, 0, b.Length);
    }
  }
}
