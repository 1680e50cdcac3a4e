/*
 * Builds the side menu as a red stack holding a grey "MENU" caption over one list of the query
 * menu items. It stores that list in Menu for the parent page.
 */
using Belroza.Mobile.Services.Menu;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Belroza.Mobile.UI.Forms.Queries.Menu
{
    public class QueriesMenuPage : ContentPage
    {
        /// <summary>
        /// Exposed so the master-detail page can hook each list's ItemTapped to close the menu.
        /// </summary>
        public List<ListView> Menu { get; set; }

        public QueriesMenuPage()
        {
            Title = "Consultas";

            // Menu is filled in the constructor because the master-detail page reads it right
            // after construction to attach its tap handlers.
            Menu = new List<ListView>();

            var stackMaster = new StackLayout
            {
                Spacing = 0,
                BackgroundColor = Color.Red
            };

            var stack = new ContentView
            {
                Padding = new Thickness(10, 36, 0, 5),
                Content = new Label
                {
                    TextColor = Color.FromHex("AAAAAA"),
                    Text = "MENU"
                }
            };

            var menuYpf = new QueriesMenuListView(MenuService.QueriesMenuItems);
            stackMaster.Children.Add(stack);
            stackMaster.Children.Add(menuYpf);
            // Lists left out of Menu would get no tap handler.
            Menu.Add(menuYpf);
            Content = stackMaster;
        }
    }
}
