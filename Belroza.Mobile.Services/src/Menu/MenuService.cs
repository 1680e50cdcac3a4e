/*
 * Builds two static menu lists from the settings JSON text. QueriesMenuItems comes from the
 * top-level "menuItems" array. PricesMenuItems holds the "client.availablePanels" entries followed
 * by the "client.availablePricesTerms" entries. Each array element is deserialized on its own, and
 * elements that fail are skipped without any error.
 */
using Belroza.Mobile.Services.Settings;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Belroza.Mobile.Services.Menu
{
    public class CustomPricesMenuItem
    {
        [JsonProperty("value")]
        public string Value { get; set; }

        [JsonProperty("key")]
        public string Name { get; set; }

        public bool IsTerm { get; set; }

        public CustomPricesMenuItem(string value, string name, bool isTerm = false)
        {
            Value = value;
            Name = name;
            IsTerm = isTerm;
        }
    }

    public class BelrozaMenuItem
    {
        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("visible")]
        public bool Visible { get; set; }

        [JsonProperty("type")]
        public string TypeString { get; set; }

        public System.Type TargetType { get; set; }

        public string ImageSource { get; set; }

        public BelrozaMenuItem(string title, bool visible, string typeString, string imageSource = null)
        {
            Title = title;
            Visible = visible;
            TypeString = typeString;
            ImageSource = imageSource;
        }
    }

    public static class MenuService
    {
        public static List<BelrozaMenuItem> QueriesMenuItems { get; set; }

        public static List<CustomPricesMenuItem> PricesMenuItems { get; set; }

        public static void CreateMenu(string settings)
        {
            // Resetting both lists first means a Parse failure below leaves them empty instead of
            // keeping the previous menus.
            QueriesMenuItems = new List<BelrozaMenuItem>();
            PricesMenuItems = new List<CustomPricesMenuItem>();

            var jObject = JObject.Parse(settings);
            // A missing "menuItems" or "client" key makes the indexer return null, and calling
            // Children() on it throws. That exception reaches the caller.
            QueriesMenuItems = CreateMenu<BelrozaMenuItem>(jObject["menuItems"].Children());
            PricesMenuItems = CreateMenu<CustomPricesMenuItem>(jObject["client"]["availablePanels"].Children());
            // Appending rather than assigning keeps the panels first and the price terms after
            // them in one list.
            PricesMenuItems.AddRange(CreateMenu<CustomPricesMenuItem>(jObject["client"]["availablePricesTerms"].Children()));
        }

        private static List<T> CreateMenu<T>(IEnumerable<JToken> menuItems)
        {
            List<T> result = new List<T>();
            foreach (var menuItem in menuItems)
            {
                try
                {
                    // The token is turned back into JSON text and parsed again as T, using the
                    // JsonProperty names on the item classes.
                    var itemResult = JsonConvert.DeserializeObject<T>(menuItem.ToString());
                    result.Add(itemResult);
                }
                catch (System.Exception)
                {
                }
            }
            return result;
        }
    }
}
