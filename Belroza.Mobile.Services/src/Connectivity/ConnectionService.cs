/*
 * Static HTTP helpers that send a GET or POST with a JSON Accept header and return the response
 * body as a string. Each call creates and disposes its own HttpClient. The async methods await the
 * request, while Get and Post block on .Result. For every request method, a non-success status or
 * any thrown exception gives an empty string. The methods that take a token send it as a "Token"
 * request header. FakeData only deserializes JSON text into T.
 */
using Belroza.Mobile.Services.Settings;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
namespace Belroza.Mobile.Services.Connectivity
{
    public static class ConnectionService
    {
        /// <summary>
        /// Blocks on .Result. Every failure, whether non-success status, network error or bad URL,
        /// returns an empty string, so callers cannot tell an empty body from an error.
        /// </summary>
        public static string Get(string url)
        {
            try
            {
                using (var httpClient = new HttpClient())
                {
                    // Clearing first leaves application/json as the only Accept value on this
                    // fresh client.
                    httpClient.DefaultRequestHeaders.Accept.Clear();
                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    var response = httpClient.GetAsync(url).Result;

                    if (response.IsSuccessStatusCode)
                    {
                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (System.Exception)
            {
                return string.Empty;
            }
            return string.Empty;
        }

        /// <summary>
        /// The request type is not used: every request is a GET.
        /// </summary>
        public async static Task<string> RunAsync(string url, int requestType, string token = "")
        {
            try
            {
                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    // With the default argument, the Token header is added with an empty value
                    // rather than left out.
                    client.DefaultRequestHeaders.Add("Token", token);

                    var response = await client.GetAsync(url);
                    if (response.IsSuccessStatusCode)
                        return await response.Content.ReadAsStringAsync();
                }
                // Reached when the status code is not a success; a failed status returns empty
                // text the same way an exception does.
                return string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public async static Task<string> PostAsync(string url, string token, HttpContent parameters)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    client.DefaultRequestHeaders.Add("Token", token);

                    // The HttpContent is used as given, so the caller chooses its encoding, such
                    // as the form content the login code builds.
                    var response = await client.PostAsync(url, parameters);
                    if (response.IsSuccessStatusCode)
                        return await response.Content.ReadAsStringAsync();
                }
                return string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public static string Post(string url, string token, HttpContent content)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Accept.Clear();
                    client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    client.DefaultRequestHeaders.Add("Token", token);
                    // Blocks the calling thread until the response arrives, and then blocks again
                    // while the body is read.
                    var response = client.PostAsync(url, content).Result;

                    if (response.IsSuccessStatusCode)
                    {
                        return response.Content.ReadAsStringAsync().Result;
                    }
                }
                return string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Unlike the HTTP helpers, this has no try/catch, so malformed JSON throws to the caller.
        /// </summary>
        public static T FakeData<T>(string data)
        {
            return JsonConvert.DeserializeObject<T>(data);
        }
    }
}
