/*
 * Builds the side menu page: a header with a logo and the current stock account number, then one
 * list of navigation entries. The list is assembled in display order from the visible query items
 * in MenuService, then the two order entries when App.Opera() is true, then Prices, and on iOS
 * only an account-switch entry and an exit entry. The list view is also put into Menu so the
 * hosting master-detail page can attach ItemTapped handlers and turn a tap into navigation. Each
 * row is drawn by MenuCustomCell, which binds a BelrozaMenuItem's Title and ImageSource.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belroza.Mobile.Services.Menu;
using Belroza.Mobile.Services.Settings;
using Belroza.Mobile.UI.BaseHelpers;
using Belroza.Mobile.UI.UI;
using Xamarin.Forms;

namespace Belroza.Mobile.UI.Forms.Main.Menu
{
    public class MainMenuPage : ContentPage
    {
        /// <summary>
        /// Public so the master-detail page can overwrite its text when the selected stock account
        /// changes, through UpdateStockAccountNumber.
        /// </summary>
        public BaseLabel StockAccountNumberLabel;

        /// <summary>
        /// As built here it holds exactly one list view, the same instance that sits inside the
        /// layout, so handlers attached to it fire on the visible rows.
        /// </summary>
        public List<ListView> Menu { get; set; }

        public MainMenuPage()
        {
            var stockAccountNumber = App.AppInfo.AccountNumber;

            StockAccountNumberLabel = new BaseLabel(stockAccountNumber.ToString())
            {
                TextColor = Color.FromHex(SysVar.GetUI("menu", "fontColor")),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 30,
                FontAttributes = FontAttributes.Bold
            };

            Icon = "menu.png";
            // A page used as the Master of a Xamarin.Forms MasterDetailPage must have a non-null
            // Title, so a value is set even though the menu shows none.
            Title = "a";
            Menu = new List<ListView>();

            var menuLayout = new StackLayout
            {
                Spacing = 0,
                Padding = new Thickness(5, 20, 5, 10),
                Children =
                {
                    new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Padding = new Thickness(0, 10),
                        Children =
                        {
                            new Image
                            {
                                Source = "logo_menu.png",
                                WidthRequest = 120
                            },
                            new StackLayout
                            {
                                Orientation = StackOrientation.Vertical,
                                Children =
                                {
                                    new Label
                                    {
                                        Text = "Número de Comitente:",
                                        TextColor = Color.FromHex(SysVar.GetUI("menu", "fontColor")),
                                        HorizontalOptions = LayoutOptions.StartAndExpand,
                                        FontSize = 12,
                                        FontAttributes = FontAttributes.Bold
                                    },
                                    StockAccountNumberLabel
                                }
                            }
                        }
                    }
                }
            };

            menuLayout.BackgroundColor = Color.FromHex(SysVar.GetUI("menu", "backgroundColor"));

            var menuItems = new List<BelrozaMenuItem>();

            // Only query items flagged Visible are kept, and they come first in the menu.
            menuItems.AddRange(MenuService.QueriesMenuItems.Where(x => x.Visible));

            if (App.Opera())
            {
                menuItems.Add(new BelrozaMenuItem("Ordenes", true, "OrdersPage", "ordenes.png"));
                menuItems.Add(new BelrozaMenuItem("Estado de Ordenes", true, "OrderStatus", "estordenes.png"));
            }

            
            menuItems.Add(new BelrozaMenuItem("Precios", true, "PricesPage", "precios.png"));

            if (Device.OS == TargetPlatform.iOS)
            {
                // The switch entry appears only with two or more accounts; with one account or
                // none there is nothing to switch to.
                if (App.AvailableStockAccounts.Count > 1)
                {
                    menuItems.Add(new BelrozaMenuItem("Seleccionar Cuenta Comitente", true, "StockAccountChangePage", ""));
                }
                // The "Salir" entry is matched by name in the master-detail page's navigation and
                // leads to App.LogOut instead of opening a page.
                menuItems.Add(new BelrozaMenuItem("Salir", true, "Salir", ""));
            }

            // The rows come from this list as it stands now; a plain List raises no change
            // notifications, so items added afterwards would not appear.
            var menuListView = new MainMenuPageMenuListView(menuItems);

          

            Menu.Add(menuListView);

            // Adding the same view to both Menu and the layout lets one instance be wired for taps
            // and also be displayed.
            menuLayout.Children.Add(menuListView);

            Content = menuLayout;
        }
    }

    public class MainMenuPageMenuListView : ListView
    {
        public MainMenuPageMenuListView(List<BelrozaMenuItem> menuItems)
        {
            ItemsSource = menuItems;
            VerticalOptions = LayoutOptions.FillAndExpand;
            BackgroundColor = Color.Gray;
            BackgroundColor = Color.FromHex(SysVar.GetUI("menu", "backgroundColor"));
            SeparatorColor = Color.FromHex(SysVar.GetUI("menu", "backgroundColor"));
            // Each row gets its own MenuCustomCell, whose binding context is the BelrozaMenuItem
            // for that row.
            var cell = new DataTemplate(typeof(MenuCustomCell));
            cell.SetBinding(TextCell.TextProperty, "Title");
            ItemTemplate = cell;
        }
    }

    public class MenuCustomCell : ViewCell
    {
        public MenuCustomCell()
        {
            try
            {
                var title = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Start,
                    TextColor = Color.FromHex(SysVar.GetUI("menu", "fontColor")),
                    FontAttributes = FontAttributes.Bold,
                    FontSize = UIHelper.GetFontSize()
                };
                // The "Title" and "ImageSource" paths resolve against the row's BelrozaMenuItem.
                title.SetBinding(Label.TextProperty, "Title");

                var icon = new Image {HeightRequest = 20};
                icon.SetBinding(Image.SourceProperty, "ImageSource");

                var stack = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Start,
                    Spacing = 0,
                    Padding = new Thickness(5, 2, 5, 2),
                    Children =
                    {
                        new StackLayout
                        {
                            Padding = new Thickness(0, 0),
                            Orientation = StackOrientation.Horizontal,
                            VerticalOptions = LayoutOptions.Center,
                            Children =
                            {
                                icon,
                                title,
                                new Image {Source = "rightArrow.png", HorizontalOptions = LayoutOptions.EndAndExpand, HeightRequest = 15}
                            }
                        }
                    }
                };

                View = stack;
            }
            catch (Exception e)
            {
            }
        }
    }
}
