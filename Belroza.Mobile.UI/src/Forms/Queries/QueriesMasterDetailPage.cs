/*
 * Builds the queries screen as a master-detail page, with the queries menu as master. A tap on any
 * menu list closes the menu and, if the item's type string resolves, opens a new page of that type
 * as the detail. On construction the account brief becomes the detail and is recorded in
 * App.Pages, unless an entry with its name already exists.
 */
using Belroza.Mobile.UI.BaseHelpers;
using Belroza.Mobile.UI.Forms.Queries.AccountBrief;
using Belroza.Mobile.UI.Forms.Queries.Menu;
using Belroza.Mobile.UI.Models;
using Xamarin.Forms;

namespace Belroza.Mobile.UI.Forms.Queries
{
    class QueriesMasterDetailPage : BaseMasterDetailPage
    {
        public QueriesMasterDetailPage()
        {
            var menuPage = new QueriesMenuPage();
            Title = "Consultas";

            foreach (var item in menuPage.Menu)
            {
                // Clearing the selection lets the same item be tapped again, hiding the master
                // closes the side menu, and the chosen query opens in the detail.
                item.ItemTapped += (sender, e) =>
                {
                    ((Xamarin.Forms.ListView)sender).SelectedItem = null;
                    IsPresented = false;
                    var chosen = (Services.Menu.BelrozaMenuItem)e.Item;
                    // If the type string does not resolve, the current detail stays in place.
                    if (TypeHelper.GetType(chosen.TypeString) != null)
                        Detail = new NavigationPage(TypeHelper.CreatePage(chosen.TypeString));
                };
            }

            Master = menuPage;

            // When an AccountBrief entry is already present, Detail is not set here.
            if (!App.Pages.Exists(x => x.Name == typeof(AccountBrief.AccountBrief).Name))
            {
                var accountBrief = new PageHistory(typeof(AccountBrief.AccountBrief).Name, new AccountBrief.AccountBrief());
                App.Pages.Add(accountBrief);
                Detail = new NavigationPage(accountBrief.Page);
            }
        }
    }
}
