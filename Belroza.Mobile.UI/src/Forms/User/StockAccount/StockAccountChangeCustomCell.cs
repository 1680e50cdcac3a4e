/*
 * Builds one row of the account-picker list: the account number in a right-aligned, fixed-width
 * label beside the account name, on a background chosen from the row counter the page keeps in
 * application properties. The constructor reads that counter and advances it, so the shading
 * follows the order in which cells are constructed.
 */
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
            var fontSize = 11;

            var accountNameLabel = UIHelper.CreateLabel<StockAccountChangeModel>(x => x.Name, FormatType.Default, Color.Default, TextAlignment.Start, null, fontSize, false, null, null, new Thickness(5, 5), true);
            var accountNumberLabel = UIHelper.CreateLabel<StockAccountChangeModel>(x => x.Number, FormatType.Default, Color.Default, TextAlignment.End, null, fontSize, false, null, null, new Thickness(5, 5), false);
            // The fixed width lines the names up at the same offset in every row.
            accountNumberLabel.WidthRequest = 50;

            // Even counter values get the color from UIHelper.GetUIColor and odd values get white;
            // for example, 2 and 4 are shaded and 3 is white.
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
                        Children = { accountNumberLabel, accountNameLabel }
                    },
                }
            };

            // Advanced after the read so the next cell built gets the opposite shade.
            Application.Current.Properties["DiaryResultGridRowIndex"] = rowIndex + 1;

            View = mainStack;
        }
    }
}
