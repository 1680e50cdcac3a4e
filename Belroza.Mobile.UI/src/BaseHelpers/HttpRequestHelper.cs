using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Belroza.Mobile.UI.BaseHelpers
{
    /// <summary>
    /// Calls to the back end on behalf of the logged-in user: each sends App.Token in the "Token"
    /// header. A session the server no longer accepts (401) ends the session; any failure gives null.
    /// </summary>
    public static class HttpRequestHelper
    {
        public static Task<T> PostAsync<T>(string url, HttpContent content)
        {
            return SendAsync<T>(new HttpRequestMessage(HttpMethod.Post, url) { Content = content });
        }

        public static Task<T> RunAsync<T>(string url, int requestType)
        {
            return SendAsync<T>(new HttpRequestMessage(HttpMethod.Get, url));
        }

        static async Task<T> SendAsync<T>(HttpRequestMessage request)
        {
            using (var client = new HttpClient())
            {
                request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                request.Headers.Add("Token", App.Token);
                var response = await client.SendAsync(request);
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    App.SessionEnd();
                    return default(T);
                }
                if (!response.IsSuccessStatusCode) return default(T);
                return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
            }
        }
    }
}
