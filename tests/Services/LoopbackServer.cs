/*
 * The constructor reserves a port, starts the HttpListener and launches Loop on the thread pool.
 * Loop serves one request at a time until Dispose closes the listener.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Belroza.Tests.Services
{
    /// <summary>
    /// A one-route HTTP listener on a free loopback port: answers every request with the body
    /// that Respond computes from the request's form, and keeps the last form and headers.
    /// </summary>
    public sealed class LoopbackServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        public string Url { get; }
        /// <summary>
        /// By default every request gets an empty body.
        /// </summary>
        public Func<Dictionary<string, string>, string> Respond { get; set; } = form => "";
        public Dictionary<string, string> LastForm { get; private set; }
        public System.Collections.Specialized.NameValueCollection LastHeaders { get; private set; }

        public LoopbackServer()
        {
            // A TcpListener on port 0 picks a free port and is then stopped so that HttpListener
            // can use it.
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            var port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            Url = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(Url);
            listener.Start();
            Task.Run(Loop);
        }

        async Task Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                // Once Dispose closes the listener, GetContextAsync throws, and the loop ends
                // quietly.
                try { context = await listener.GetContextAsync(); } catch { return; }
                var body = new StreamReader(context.Request.InputStream).ReadToEnd();
                var form = new Dictionary<string, string>();
                // Parses the body as URL-encoded form data. For example,
                // "usuario=j%40x&pass=&id&&" gives usuario "j@x", pass "" and id "". The empty
                // entry between the two ampersands is dropped, and a repeated key keeps its last
                // value.
                foreach (var pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
                {
                    var parts = pair.Split('=', 2);
                    form[WebUtility.UrlDecode(parts[0])] = parts.Length > 1 ? WebUtility.UrlDecode(parts[1]) : "";
                }
                // These are stored before the response is written, so a test reading them after
                // its call returns sees this request.
                LastForm = form;
                LastHeaders = context.Request.Headers;
                var bytes = Encoding.UTF8.GetBytes(Respond(form));
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        public void Dispose() => listener.Close();
    }
}
