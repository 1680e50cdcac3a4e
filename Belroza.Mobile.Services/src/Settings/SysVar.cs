/*
 * Global store for the parsed settings and the number formats. Vars holds the dynamic Json.NET
 * object set by Bootstrap. The getters read two- or three-level paths from it: GetClient reads
 * under "client", GetUrl under "urls", GetUI under "ui" and GetText under "text".
 */
using Newtonsoft.Json;

namespace Belroza.Mobile.Services.Settings
{
    public static class SysVar
    {
        public static dynamic Vars;
				/// <summary>
				/// Lookup errors are swallowed, so a missing path gives null instead of an
				/// exception here.
				/// </summary>
				private static dynamic GetValue(string parentCode, string childCode, string grandParentCode = null, bool isList = false)
        {
            dynamic value = null;
            try
            {
                if (!string.IsNullOrEmpty(grandParentCode))
                {
                    // For example, GetText("orderService", "noData") reads
                    // Vars["text"]["orderService"]["noData"].
                    value = Vars[grandParentCode][parentCode][childCode];
                }
                else
                {
                    value = Vars[parentCode][childCode];
                }

                // Lists skip the .Value step, so the caller receives the token itself to convert.
                if (isList)
                    return value;
            }
            catch (System.Exception)
            { }
					// For a leaf value this returns the plain value, and for a missing path it
					// returns null.
					return value?.Value;
        }

        public static string GetClient(string code)
        {
            // ToString on a null result throws, so a missing client key fails here; GetUI and
            // GetUrl behave the same way.
            return GetValue("client", code).ToString();
        }

        /// <summary>
        /// The strings of a list under "client"; throws like GetClient when the key is absent.
        /// </summary>
        public static System.Collections.Generic.List<string> GetClientList(string code)
        {
            return ((Newtonsoft.Json.Linq.JToken)GetValue("client", code, isList: true)).ToObject<System.Collections.Generic.List<string>>();
        }

        public static string GetText(string parentCode, string code)
        {
            // Only GetText maps a missing key to an empty string instead of throwing.
            return GetValue(parentCode, code, "text")?.ToString() ?? string.Empty;
        }

        public static string GetUI(string parentCode, string code)
        {
            return GetValue(parentCode, code, "ui").ToString();
        }

        public static string GetUI(string code)
        {
            return GetValue("ui", code).ToString();
        }

        public static string GetUrl(string code)
        {
            return GetValue("urls", code).ToString();
        }
      	/// <summary>
      	/// These defaults apply until Bootstrap overwrites all four from the settings and the
      	/// current culture.
      	/// </summary>
      	public static string DecimalFormat = "{0:N2}";
				public static string IntegerFormat = "{0:N0}";
				public static string DecimalSeparator = ",";
				public static string GroupSeparator = ".";
    }
}
