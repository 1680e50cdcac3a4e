using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;
using Xamarin.Forms;

namespace Belroza.Mobile.UI.Connectivity
{
    /// <summary>
    /// The one connection to the price hub. Handlers run on the main thread; those added before
    /// the connection exists are attached when it is made. Each handler reads the message as its
    /// own type, as pages read the same quote as a Stock or a Price.
    /// </summary>
    public static class SignalRClient
    {
        static HubConnection connection;
        static Task starting = Task.CompletedTask;
        static readonly List<Action<HubConnection>> handlers = new List<Action<HubConnection>>();
        static readonly JsonSerializerOptions json = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };

        public static bool IsConnected()
        {
            return connection?.State == HubConnectionState.Connected;
        }

        public static Task StablishConnection(string url)
        {
            if (connection == null)
            {
                connection = new HubConnectionBuilder().WithUrl(url).Build();
                handlers.ForEach(attach => attach(connection));
            }
            if (connection.State == HubConnectionState.Disconnected)
                starting = connection.StartAsync();
            return starting;
        }

        public static void On<T>(string method, Action<T> handler)
        {
            // As with the hub client's own dispatch, a handler that fails does not stop the others.
            Action<HubConnection> attach = hub => hub.On<JsonElement>(method, value => Device.BeginInvokeOnMainThread(() =>
            {
                try { handler(JsonSerializer.Deserialize<T>(value.GetRawText(), json)); }
                catch (Exception) { }
            }));
            handlers.Add(attach);
            if (connection != null) attach(connection);
        }

        /// <summary>
        /// Calls a hub method once the connection is open; with no connection nothing is sent.
        /// </summary>
        public static async Task Invoke(string method, string arg)
        {
            try { await starting; } catch (Exception) { }
            if (IsConnected())
                await connection.InvokeAsync(method, arg);
        }
    }
}
