// Plain stand-in for the game's server, not the real server: it serves the client's data tables and answers
// its calls from the state it keeps in memory. Start: dotnet run --project stubs/GameServer [--port N]
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = -1;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port")
                {
                    port = int.Parse(args[i + 1]);
                }
            }
            GameServerHost.Verbose = true;
            GameServerHost host = GameServerHost.Start(port);
            Console.WriteLine("Game server stand-in at " + host.BaseUrl + " (Ctrl+C stops it)");
            ManualResetEventSlim done = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) =>
            {
                e.Cancel = true;
                done.Set();
            };
            done.Wait();
            host.Stop();
        }
    }

    /// <summary>
    /// The HTTP side: GET DownLoadList.txt and the tables, POST calls with the DES-encrypted form field "data".
    /// Each request is served on its own task; the game state is locked inside Game.
    /// </summary>
    public class GameServerHost
    {
        public const string Root = "/TouHouServer/";
        /// <summary>Prints one line a call (the console program turns it on).</summary>
        public static bool Verbose;
        private HttpListener listener;
        public Game Game { get; private set; }
        public int Port { get; private set; }
        /// <summary>The address the client uses as START_IP, e.g. http://localhost:8080/TouHouServer/.</summary>
        public string BaseUrl { get { return "http://localhost:" + Port + Root; } }
        /// <summary>The address the client uses as RES_LIST_URL.</summary>
        public string ResListUrl { get { return BaseUrl + "DownLoadList.txt"; } }

        /// <summary>Starts serving; port 0 picks a free port, a negative port takes the settings' port.</summary>
        public static GameServerHost Start(int port = 0)
        {
            GameServerHost host = new GameServerHost();
            host.Game = new Game(new Tables(Path.Combine(AppContext.BaseDirectory, "data")));
            if (port < 0)
            {
                port = host.Game.T.Setting("port").Length > 0 ? int.Parse(host.Game.T.Setting("port")) : 8080;
            }
            host.Port = port == 0 ? FreePort() : port;
            host.listener = new HttpListener();
            host.listener.Prefixes.Add("http://localhost:" + host.Port + "/");
            host.listener.Start();
            Task.Run(host.Loop);
            return host;
        }

        public void Stop()
        {
            listener.Close();
        }

        private static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        private async Task Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    break;
                }
                _ = Task.Run(() => Serve(ctx));
            }
        }

        private void Serve(HttpListenerContext ctx)
        {
            HttpListenerRequest req = ctx.Request;
            string path = req.Url.AbsolutePath;
            try
            {
                if (!path.StartsWith(Root))
                {
                    Reply(ctx, 404, Encoding.UTF8.GetBytes("not found"));
                    return;
                }
                string name = path.Substring(Root.Length);
                string self = req.Url.GetLeftPart(UriPartial.Authority) + "/";
                if (req.HttpMethod == "GET")
                {
                    byte[] file = Game.File(name, self + Root.Substring(1));
                    Reply(ctx, file == null ? 404 : 200, file ?? Encoding.UTF8.GetBytes("not found"));
                    return;
                }
                string body;
                using (StreamReader r = new StreamReader(req.InputStream, Encoding.UTF8))
                {
                    body = r.ReadToEnd();
                }
                string data = null;
                foreach (string pair in body.Split('&'))
                {
                    int eq = pair.IndexOf('=');
                    if (eq > 0 && pair.Substring(0, eq) == "data")
                    {
                        data = Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
                    }
                }
                string text = data == null ? null : Decrypt(data, Game.T.Setting("deskey"));
                if (text == null)
                {
                    Reply(ctx, 200, Encoding.UTF8.GetBytes("error"));
                    return;
                }
                string answer = Game.Call(name, ParseFields(text), self);
                if (Verbose)
                {
                    Console.WriteLine("POST " + name + " -> " + (answer == null ? "404" : answer.Length > 120 ? answer.Substring(0, 120) + "..." : answer));
                }
                Reply(ctx, answer == null ? 404 : 200, Encoding.UTF8.GetBytes(answer ?? "not found"));
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(path + ": " + e);
                Reply(ctx, 200, Encoding.UTF8.GetBytes("500"));
            }
        }

        private static void Reply(HttpListenerContext ctx, int status, byte[] bytes)
        {
            try
            {
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = "text/plain; charset=utf-8";
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
            catch (Exception)
            {
                // The client went away; nothing to do.
            }
        }

        /// <summary>"k=v&k=v", values not escaped: each pair splits on its first '='.</summary>
        public static Dictionary<string, string> ParseFields(string text)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            foreach (string pair in text.Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0)
                {
                    fields[pair.Substring(0, eq)] = pair.Substring(eq + 1);
                }
            }
            return fields;
        }

        /// <summary>The reverse of the client's DES.strEncryptDES: key = first 8 UTF-8 bytes of the key string,
        /// IV all zero, CBC, PKCS7, upper-case hex in. Null when the text is not such a cipher.</summary>
        public static string Decrypt(string hex, string key)
        {
            try
            {
                using (DES des = DES.Create())
                {
                    des.Key = Encoding.UTF8.GetBytes(key.Substring(0, 8));
                    des.IV = new byte[8];
                    byte[] input = Convert.FromHexString(hex);
                    return Encoding.UTF8.GetString(des.CreateDecryptor().TransformFinalBlock(input, 0, input.Length));
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
