using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;

namespace Belroza.Tests.Ui
{
    /// <summary>
    /// The back end's stand-in (stubs/Server), started once for the test run on a free loopback
    /// port and stopped with it.
    /// </summary>
    public static class StandInServer
    {
        /// <summary>
        /// Lazy with its default thread-safe mode runs Start only once. If Start throws, later
        /// reads of Url rethrow the same exception instead of trying again.
        /// </summary>
        static readonly Lazy<string> url = new Lazy<string>(Start);
        public static string Url => url.Value;
        /// <summary>
        /// The settings address uses a path shaped like a Firestore document path and ends in
        /// Routes/.
        /// </summary>
        public static string SettingsUrl => Url + "v1/projects/belroza/databases/(default)/documents/Routes/";

        static string Start()
        {
            // Port 0 lets the system pick a free port. The listener is stopped so the server can
            // bind that port, which leaves a short window in which another process could take it.
            var listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            var port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // The configuration comes from the name of the folder above the output folder. The
            // root is four levels up, so the server must be built in the same configuration under
            // stubs/Server.
            var testBin = new DirectoryInfo(AppContext.BaseDirectory);
            var configuration = testBin.Parent.Name;
            var root = testBin.Parent.Parent.Parent.Parent.FullName;
            var server = Path.Combine(root, "stubs", "Server", "bin", configuration, "net10.0", "Belroza.Server.dll");
            var process = Process.Start(new ProcessStartInfo("dotnet", $"\"{server}\" {port}") { RedirectStandardOutput = true, UseShellExecute = false });
            AppDomain.CurrentDomain.ProcessExit += (s, e) => process.Kill();
            var address = $"http://127.0.0.1:{port}/";
            using var client = new HttpClient();
            // Tries up to 100 times, sleeping 100 ms after each failure, which gives about ten
            // seconds plus request time before giving up.
            for (var i = 0; i < 100; i++)
            {
                try { client.GetAsync(address + "api/contacto/proveedor").Result.EnsureSuccessStatusCode(); return address; }
                catch (Exception) { Thread.Sleep(100); }
            }
            throw new InvalidOperationException("the stand-in server did not start");
        }

        public static string Post(string path, params (string, string)[] form)
        {
            using var client = new HttpClient();
            var content = new FormUrlEncodedContent(Array.ConvertAll(form, f => new System.Collections.Generic.KeyValuePair<string, string>(f.Item1, f.Item2)));
            // The response body is returned whatever its status code.
            return client.PostAsync(Url + path, content).Result.Content.ReadAsStringAsync().Result;
        }
    }
}
