/*
 * A transparent list that fills the remaining vertical space and shows each menu item's Title in
 * an image cell.
 */
using Belroza.Mobile.Services.Menu;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Belroza.Mobile.UI.Forms.Queries.Menu
{
    public class QueriesMenuListView : ListView
    {
        public QueriesMenuListView(List<BelrozaMenuItem> menuItems)
        {
            // The caller's list is the items source itself. A plain List raises no change
            // notifications, so items added later do not appear.
            ItemsSource = menuItems;
            VerticalOptions = LayoutOptions.FillAndExpand;
            BackgroundColor = Color.Transparent;

            // ImageCell inherits TextCell's Text property, so binding TextCell.TextProperty sets
            // the item title.
            var cell = new DataTemplate(typeof(ImageCell));
            cell.SetBinding(TextCell.TextProperty, "Title");
            ItemTemplate = cell;
        }
    }
}
