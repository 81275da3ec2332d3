// Stand-in for the web services the app talks to (image, space weather, weather and
// Mars report pages): a small HTTP server on 127.0.0.1 serving files from a folder.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Services
{
    public class FileServer
    {
        private HttpListener listener;
        private string root;

        public int Port { get; private set; }

        public static FileServer Start(string dir, int port)
        {
            FileServer server = new FileServer();
            server.root = Path.TrimEndingDirectorySeparator(Path.GetFullPath(dir));
            for (int attempt = 0; ; attempt++)
            {
                server.Port = port != 0 ? port : FreePort();
                server.listener = new HttpListener();
                server.listener.Prefixes.Add("http://127.0.0.1:" + server.Port + "/");
                try
                {
                    server.listener.Start();
                    break;
                }
                catch (HttpListenerException)
                {
                    if (port != 0 || attempt >= 10)
                    {
                        throw;
                    }
                }
            }
            Task.Run(server.Loop);
            return server;
        }

        public void Stop()
        {
            listener.Close();
        }

        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int free = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return free;
        }

        private async Task Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    if (!listener.IsListening)
                    {
                        return;
                    }
                    continue;
                }
                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            try
            {
                context.Request.InputStream.CopyTo(Stream.Null);
                byte[] body = null;
                string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/');
                string query = Uri.UnescapeDataString(context.Request.Url.Query);
                foreach (string name in new[] { path + query, path })
                {
                    string file = Path.GetFullPath(Path.Combine(root, name));
                    if (file.StartsWith(root + Path.DirectorySeparatorChar) && File.Exists(file))
                    {
                        body = File.ReadAllBytes(file);
                        break;
                    }
                }
                context.Response.StatusCode = body == null ? 404 : 200;
                body = body ?? new byte[0];
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
                context.Response.Abort();
            }
        }
    }

    public static class Program
    {
        public static void Main(string[] args)
        {
            FileServer server = FileServer.Start(args[0], int.Parse(args[1]));
            Console.WriteLine("listening on http://127.0.0.1:" + server.Port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
