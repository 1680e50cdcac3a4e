using Xamarin.Forms;

using Belroza.Mobile.UI.BaseHelpers;
using Belroza.Mobile.UI.Models.General;
using Belroza.Mobile.UI.Models.User;
using Belroza.Mobile.UI.UI;

namespace Belroza.Mobile.UI.Forms.User.StockAccount
{
    public class StockAccountChangeCustomCell : ViewCell
    {
        public StockAccountChangeCustomCell()
        {
            // Shared counter in Application.Current.Properties that the page sets to 1 before any
            // cell is built; each constructed cell takes the next value.
            var rowIndex = (int)Application.Current.Properties["DiaryResultGridRowIndex"];
            var fs = 11;

            var labelMarketName = UIHelper.CreateLabel<StockAccountChangeModel>(x => x.Name, FormatType.Default, Color.Default, TextAlignment.Start, null, fs, false, null, null, new Thickness(5, 5), true);
            var labelMarketNumber = UIHelper.CreateLabel<StockAccountChangeModel>(x => x.Number, FormatType.Default, Color.Default, TextAlignment.End, null, fs, false, null, null, new Thickness(5, 5), false);
            labelMarketNumber.WidthRequest = 50;

            var mainStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Spacing = 0,
                Padding = new Thickness(0, 0, 0, 0),
                BackgroundColor = rowIndex % 2 == 0 ? UIHelper.GetUIColor("unEvenRowBackgroundColor") : Color.White,
                Children = {
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children = { labelMarketNumber, labelMarketName }
                    },
                }
            };

            // Advanced after the read so the next cell built gets the opposite shade.
            Application.Current.Properties["DiaryResultGridRowIndex"] = rowIndex + 1;

            View = mainStack;
        }
    }
}
