// Stand-in for the licence and order servers the code posts its forms to (the ns1.*.example and
// licences.example Commandes/..., ClientFinals/... and Licences/... pages): they can't be had, and
// as licence servers their stand-in always refuses. It is the HTTP proxy those calls go through
// (<system.net><defaultProxy> of Web.config and of the tests' App.config), listening on 127.0.0.1
// at the port given on the command line. Every request gets a refusal in the form its caller reads:
// the Lit... pages an empty list (nothing found), LitCommandes and the Enreg.../Supp... pages the
// status "echec"; a CONNECT (https) is answered 403, but for the social network's hosts
// (graph.instagram.com, *.cdninstagram.com), tunnelled to their stand-in (stubs/SocialFeed) at SOCIALPORT.
// Usage: mono LicenceServer.exe PORT [SOCIALPORT]
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace LicenceServerStandIn
{
  static class Program
  {
    static int socialPort;

    static int Main(string[] args)
    {
      if (args.Length != 1 && args.Length != 2)
      {
        Console.Error.WriteLine("usage: mono LicenceServer.exe PORT [SOCIALPORT]");
        return 2;
      }
      if (args.Length == 2) socialPort = int.Parse(args[1]);
      var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
      listener.Start();
      Console.WriteLine("Licence server stand-in (proxy) on 127.0.0.1:" + args[0] + ", refusing every request");
      while (true)
      {
        TcpClient client = listener.AcceptTcpClient();
        new Thread(() => Serve(client)) { IsBackground = true }.Start();
      }
    }

    /// <summary>The refusal for a page, as its caller reads it (the XML of the type it deserialises).</summary>
    static string Refusal(string page)
    {
      switch (page)
      {
        case "LitLicence":
        case "LitLicence2":
        case "LitLicences":
          return "<ArrayOfLicence1 />";
        case "LitCommande":
          return "<ArrayOfCommande1 />";
        case "LitClient":
        case "LitClients":
          return "<ArrayOfClientFinal1 />";
        case "LitCommandes":
          return "<RetourLCommandes1><statut>echec</statut><message>refused by the licence server</message></RetourLCommandes1>";
        case "Enreg1":
          return "<resultatJJ2><statut>echec</statut><message>refused by the licence server</message></resultatJJ2>";
        default:
          return "<ResultatJJ3><statut>echec</statut><message>refused by the licence server</message></ResultatJJ3>";
      }
    }

    static void Serve(TcpClient client)
    {
      try
      {
        using (client)
        using (NetworkStream s = client.GetStream())
        {
          string[] request = ReadLine(s).Split(' ');
          int length = 0;
          bool expectContinue = false;
          for (string h = ReadLine(s); h != ""; h = ReadLine(s))
          {
            int colon = h.IndexOf(':');
            if (colon == -1) continue;
            string name = h.Substring(0, colon).Trim().ToLowerInvariant(), value = h.Substring(colon + 1).Trim();
            if (name == "content-length") length = int.Parse(value);
            if (name == "expect" && value.ToLowerInvariant() == "100-continue") expectContinue = true;
          }
          string host = request.Length < 2 ? "" : request[1].Split(':')[0].ToLowerInvariant();
          if (request[0] == "CONNECT" && socialPort != 0 && (host == "graph.instagram.com" || host.EndsWith(".cdninstagram.com")))
          {
            using (TcpClient social = new TcpClient("127.0.0.1", socialPort))
            {
              Write(s, "HTTP/1.1 200 Connection established\r\n\r\n");
              NetworkStream t = social.GetStream();
              new Thread(() => { try { t.CopyTo(s); } catch (Exception) { } client.Close(); }) { IsBackground = true }.Start();
              s.CopyTo(t);
            }
            return;
          }
          if (request.Length < 2 || request[0] == "CONNECT")
          {
            Write(s, "HTTP/1.1 403 Forbidden\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
            return;
          }
          if (expectContinue) Write(s, "HTTP/1.1 100 Continue\r\n\r\n");
          byte[] body = new byte[4096];
          for (int read = 0; read < length; )
          {
            int n = s.Read(body, 0, Math.Min(body.Length, length - read));
            if (n <= 0) break;
            read += n;
          }
          string path = request[1];
          int query = path.IndexOf('?');
          if (query != -1) path = path.Substring(0, query);
          string answer = Refusal(path.TrimEnd('/').Substring(path.TrimEnd('/').LastIndexOf('/') + 1));
          Console.WriteLine(request[0] + " " + request[1] + " refused");
          byte[] a = Encoding.UTF8.GetBytes(answer);
          Write(s, "HTTP/1.1 200 OK\r\nContent-Type: text/xml; charset=utf-8\r\nContent-Length: " + a.Length + "\r\nConnection: close\r\n\r\n");
          s.Write(a, 0, a.Length);
        }
      }
      catch (Exception e)
      {
        Console.Error.WriteLine("licence server stand-in: " + e.Message);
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
