/*
 * Loads the settings JSON into SysVar, derives the number formats, and then builds the menus from
 * the same text. Bootstrap must run before any SysVar getter or MenuService list is used. The
 * separators come from the current culture's currency format, not from the settings.
 */
using Belroza.Mobile.Services.Menu;
using Belroza.Model.General;
using Newtonsoft.Json;

namespace Belroza.Mobile.Services.Settings
{
    public static class ApplicationSetup
    {
        public static void Bootstrap(string settings)
        {
            SysVar.Vars = JsonConvert.DeserializeObject<dynamic>(settings);
						// This must follow the Vars assignment, because GetClient reads Vars and
						// throws when the key is missing.
						SysVar.DecimalFormat = FormatReplacer(SysVar.GetClient("decimalStringFormat"));
						SysVar.IntegerFormat = FormatReplacer(SysVar.GetClient("integerStringFormat"));
						var culture = System.Globalization.CultureInfo.CurrentCulture;
						SysVar.DecimalSeparator = culture.NumberFormat.CurrencyDecimalSeparator;
						SysVar.GroupSeparator = culture.NumberFormat.CurrencyGroupSeparator;
						MenuService.CreateMenu(settings);
        }

				static string FormatReplacer(string str)
				{
					return str;
				}
    }
}
