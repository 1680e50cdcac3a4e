/*
 * Maps a numeric detail type to a hex color string, used by both the brief panels and the detail
 * footer.
 */
using Belroza.Mobile.Services.Settings;
using Belroza.Mobile.UI.Models.Queries;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Belroza.Mobile.UI.Forms.Queries.AccountBrief
{
    public static class AccountBriefHelper
    {
        public static string GetColor(int type)
        {

            // Types 1–5, 10 and 11 have fixed colors. Any other type falls through to the
            // GetColors dictionary, whose only keys are 0 and 12–16.
            switch (type)
            {
                case 1:
                    return "#70B62B";

                case 2:
                    return "#F49800";

                case 3:
                    return "#328ACA";

                case 4:
                    return "#ED6E40";

                case 5:
                    return "#0036A1";

                case 10:
                    return "#5879BB";

                case 11:
                    return "#36B07A";

                default:
                    break;
            }

            var colors = GetColors();

            return colors[type];

        }

        public static Dictionary<int, string> GetColors()
        {
            // A new dictionary is built on every call, so a caller that changes the returned
            // instance does not affect later lookups.
            Dictionary<int, string> dic = new Dictionary<int, string>();

            dic.Add(0, "#328ACA");
            dic.Add(12, "#F7A800");
            dic.Add(13, "#328ACA");
            dic.Add(14, "#F49800");
            dic.Add(15, "#ED6D40");
            dic.Add(16, "#70B62B");

            return dic;
        }
    }
}
