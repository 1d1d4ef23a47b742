// Stand-in for the game's online key-value storage server: a small HTTP server on this machine's
// loopback address that stores string values in memory (GET and PUT /values/{key}).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace KeyValueStore
{
    public sealed class Server : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly ConcurrentDictionary<string, string> values = new ConcurrentDictionary<string, string>();

        /// <summary>Listens at the given address, which must be on the loopback interface.</summary>
        public Server(string url)
        {
            var uri = new Uri(url);
            if (!uri.IsLoopback) throw new ArgumentException("The storage stand-in listens on loopback only: " + url);
            listener.Prefixes.Add(uri.GetLeftPart(UriPartial.Authority) + "/");
            listener.Start();
            Task.Run(Serve);
        }

        /// <summary>The values stored so far, by key.</summary>
        public ConcurrentDictionary<string, string> Values => values;

        private async Task Serve()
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
                    return;
                }
                Handle(context);
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var path = context.Request.Url.AbsolutePath;
            var response = context.Response;
            string body = string.Empty;
            if (!path.StartsWith("/values/"))
            {
                response.StatusCode = 404;
            }
            else
            {
                var key = Uri.UnescapeDataString(path.Substring("/values/".Length));
                if (context.Request.HttpMethod == "PUT")
                {
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        values[key] = reader.ReadToEnd();
                    }
                }
                else if (!values.TryGetValue(key, out body))
                {
                    response.StatusCode = 404;
                    body = string.Empty;
                }
            }
            var bytes = Encoding.UTF8.GetBytes(body);
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
