/*
 * Logs a user in by posting the id number, user and password as form fields to the "login" URL
 * from settings, then turns the JSON reply into a User. LoginAsync awaits
 * ConnectionService.PostAsync, and Login blocks through ConnectionService.Post; both follow the
 * same steps. Because those helpers return empty text on any HTTP failure, every failure is
 * handled at the deserialization step. A reply without a user gives a fresh User whose Error
 * carries the server's or parser's description and whose Token is empty. A returned user with no
 * associated accounts gets one placeholder account numbered from the user name.
 */
using Belroza.Mobile.Services.Connectivity;
using Belroza.Mobile.Services.Settings;
using Belroza.Model.General;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Linq;

namespace Belroza.Mobile.Services.Security
{
    public static class Security
    {
        public async static Task<User> LoginAsync(string user, string password, string idNumber)
        {
            string result = string.Empty;
            var content = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("id", idNumber),
                    new KeyValuePair<string, string>("usuario", user),
                    new KeyValuePair<string, string>("pass", password)
                });
            // No session exists yet, so the token argument is empty.
            result = await ConnectionService.PostAsync(SysVar.GetUrl("login"), string.Empty, content);
            UserResponse response;

            try
            {
                response = JsonConvert.DeserializeObject<UserResponse>(result);
            }
            catch (Exception ex)
            {
                // The parser message and the raw reply are joined with " ||| ". For example, an
                // HTML error page gives "<parser message> ||| <html>...", so the failing text can
                // be seen.
                response = new UserResponse
                {
                    Error = new LogError
                    {
                        Descripcion = ex.Message + " ||| " + result
                    }
                };
            }
            // Covers a null result from the deserializer as well as a reply that has no "result"
            // object. The Error falls back to an empty string when no description exists.
            if (response == null || response.User == null)
            {
                return new User
                {
                    Error = response?.Error?.Descripcion ?? string.Empty,
                    AvailableStockAccounts = new List<StockAccountInformation>(),
                    Token = string.Empty
                };
            }

            var userResponse = response.User;
            if (userResponse.AvailableStockAccounts == null || !userResponse.AvailableStockAccounts.Any())
            {
                int userNumber;
                // A user name that is not numeric leaves userNumber at 0. So "1234" gives account
                // 1234, and "abc" gives account 0.
                int.TryParse(user, out userNumber);

                userResponse.AvailableStockAccounts = new List<StockAccountInformation>
                {
                    new StockAccountInformation
                    {
                        Name = string.Empty,
                        Number = userNumber
                    }
                };
            }

            // This is the same object that was patched above, so the placeholder account is part
            // of what the caller receives.
            return response.User;
        }

        /// <summary>
        /// Blocking twin of LoginAsync with the same steps, so changes to one should be made to the
        /// other.
        /// </summary>
        public static User Login(string user, string password, string idNumber)
        {
            string result = string.Empty;
            var content = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("id", idNumber),
                    new KeyValuePair<string, string>("usuario", user),
                    new KeyValuePair<string, string>("pass", password)
                });
            result = ConnectionService.Post(SysVar.GetUrl("login"), string.Empty, content);
            UserResponse response;

            try
            {
                response = JsonConvert.DeserializeObject<UserResponse>(result);
            }
            catch (Exception ex)
            {
                response = new UserResponse
                {
                    Error = new LogError
                    {
                        Descripcion = ex.Message + " ||| " + result
                    }
                };
            }
            if (response == null || response.User == null)
            {
                return new User
                {
                    Error = response?.Error?.Descripcion ?? string.Empty,
                    AvailableStockAccounts = new List<StockAccountInformation>(),
                    Token = string.Empty
                };
            }

            var userResponse = response.User;
            if (userResponse.AvailableStockAccounts == null || !userResponse.AvailableStockAccounts.Any())
            {
                int userNumber;
                int.TryParse(user, out userNumber);

                userResponse.AvailableStockAccounts = new List<StockAccountInformation>
                {
                    new StockAccountInformation
                    {
                        Name = string.Empty,
                        Number = userNumber
                    }
                };
            }

            return response.User;
        }
    }

    public class UserResponse {
        public bool Success { get; set; }

        [JsonProperty(PropertyName = "result")]
        public User User { get; set; }

        /// <summary>
        /// Only Error.Descripcion is read by the login methods, when building the failure User.
        /// </summary>
        public LogError Error { get; set; }
    }
}
