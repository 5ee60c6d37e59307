// Stand-in for the competition's game server, which is no part of this project and cannot be had.
// It plays the board in map.txt by the plainest rules that let the client run (see README.md).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace GameServer
{
    public class Server : IDisposable
    {
        class Hra
        {
            public string Id;
            public string[,] Plan = new string[10, 10];
            public int X, Y, Poklad, Celkem, OppX, OppY, Tahu;
        }

        readonly HttpListener listener = new HttpListener();
        readonly Dictionary<string, Hra> games = new Dictionary<string, Hra>();
        readonly string[] map = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "map.txt"));
        readonly int tahu;

        public Server(int port, int tahu = 50)
        {
            this.tahu = tahu;
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        void Serve()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; } // the listener was closed
                string answer;
                try { answer = Answer(ctx.Request); }
                catch (Exception e) { ctx.Response.StatusCode = 400; answer = e.Message; }
                var bytes = Encoding.UTF8.GetBytes(answer);
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
        }

        string Answer(HttpListenerRequest req)
        {
            Hra hra;
            if (req.Url.AbsolutePath == "/start")
            {
                hra = new Hra { Id = (games.Count + 1).ToString(), Tahu = tahu };
                for (int y = 0; y < 10; y++)
                    for (int x = 0; x < 10; x++)
                    {
                        hra.Plan[x, y] = map[y].Substring(2 * x, 2);
                        if (hra.Plan[x, y] == "++") { hra.X = x; hra.Y = y; }
                        if (hra.Plan[x, y] == "--") { hra.OppX = x; hra.OppY = y; }
                    }
                games.Add(hra.Id, hra);
            }
            else if (req.Url.AbsolutePath == "/tah")
            {
                hra = games[req.QueryString["id"]];
                if (hra.Tahu == 0)
                    return "Konec hry\r\nCelkem " + hra.Celkem + "\r\n";
                hra.Tahu--;
                int x = hra.X, y = hra.Y;
                switch (req.QueryString["pohyb"])
                {
                    case "N": y--; break;
                    case "D": y++; break;
                    case "L": x--; break;
                    case "P": x++; break;
                }
                if (x >= 0 && x < 10 && y >= 0 && y < 10 && hra.Plan[x, y] != "XX" && hra.Plan[x, y] != "--")
                {
                    hra.X = x;
                    hra.Y = y;
                    if (hra.Plan[x, y] == "++")
                    {
                        hra.Celkem += hra.Poklad;
                        hra.Poklad = 0;
                    }
                    else if (hra.Plan[x, y] != "..")
                    {
                        hra.Poklad += int.Parse(hra.Plan[x, y]);
                        hra.Plan[x, y] = "..";
                    }
                }
            }
            else
                throw new ArgumentException("Neznámý požadavek " + req.Url.AbsolutePath);

            var sb = new StringBuilder(hra.Id + "\r\n" + hra.Tahu + "\r\n");
            for (int y = 0; y < 10; y++)
            {
                for (int x = 0; x < 10; x++)
                    sb.Append(hra.Plan[x, y]);
                sb.Append("\r\n");
            }
            sb.Append((hra.X + 1) + " " + (hra.Y + 1) + " " + hra.Poklad + " " + hra.Celkem + "\r\n");
            sb.Append((hra.OppX + 1) + " " + (hra.OppY + 1) + " 0 0\r\n");
            return sb.ToString();
        }
    }

    static class Program
    {
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            new Server(port, args.Length > 1 ? int.Parse(args[1]) : 50);
            Console.WriteLine("Game server stand-in at http://localhost:" + port + "/");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
