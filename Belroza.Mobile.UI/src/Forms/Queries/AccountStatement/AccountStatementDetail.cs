/*
 * Builds a modal detail page for a single account statement entry. The page shows a header panel
 * with the account number, then a card listing the entry's dates, reference, ticker, quantity,
 * price, amount and balance. Both the header panel and the "Volver" button close the page by
 * popping the modal stack.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Belroza.Model.UI;
using Belroza.Mobile.UI.Models.Queries;
using Belroza.Mobile.UI.UI;
using Belroza.Mobile.UI.BaseHelpers;
using Belroza.Mobile.Services.Settings;

namespace Belroza.Mobile.UI.Forms.Queries.AccountStatement
{
    /// <summary>
    /// Modal page showing a single account statement entry.
    /// </summary>
    public class AccountStatementDetail : BaseContentPage
    {
        public AccountStatementDetail(AccountStatementItem model)
        {
            this.BackgroundColor = UIHelper.GetBackground();
            this.Title = "Saldo y Tenencia Valorizada";

            var FlowLayout = new BaseContainer();

            // The header panel pops the modal, just like the "Volver" button. Both calls assume
            // this page was pushed with a modal push.
            FlowLayout.Children.Add(UIHelper.CreatePanelSelector(String.Format("Comitente Nro. {0}", App.AppInfo.AccountNumber), async (s, e) =>
            {
                await Navigation.PopModalAsync();
            }, true));

            // Quantity, Price and Amount are nullable and show "-" when null. Total is formatted
            // with no null check. The "$" prepended to the format string is emitted as a literal,
            // so 1500 shows as "$" followed by 1500 in SysVar.IntegerFormat.
            FlowLayout.Children.Add(
                new BaseCard(new List<View>
                {
                    new BaseLabelTitle("Detalle Cuenta Corriente"),
                    new BaseResumeLabel(model.ExecutionDate, fontSize: 16, label:"Fecha Liquidacion"),
                    new BaseResumeLabel(model.OperationDate, fontSize: 16, label:"Fecha Operacion"),
                    new BaseResumeLabel(model.Reference, fontSize: 16, label:"Referencia"),
                    new BaseResumeLabel(model.Ticker, fontSize: 16, label:"Especie"),
                    new BaseResumeLabel(model.Quantity == null? "-": ((decimal)model.Quantity).ToString(SysVar.IntegerFormat), fontSize: 16, label:"Cantidad"),
                    new BaseResumeLabel(model.Price == null? "-": ((decimal)model.Price).ToString("$" + SysVar.IntegerFormat), fontSize: 16, label:"Precio"),
                    new BaseResumeLabel(model.Amount == null? "-": ((decimal)model.Amount).ToString("$" + SysVar.IntegerFormat), fontSize: 16, label:"Importe"),
                    new BaseResumeLabel(model.Total.ToString("$" + SysVar.IntegerFormat), fontSize: 16, label:"Saldo"),
                    FormActivityIndicator,
                    new BaseButton("Volver", onClick: async (s, e) =>
                    {
                        await Navigation.PopModalAsync();
                    })
                }, true));

            this.Content = FlowLayout;
        }


        /// <summary>
        /// Builds a horizontal row with the title at the start and the value pushed to the end in
        /// black, using 2 units of margin on every side.
        /// </summary>
        private StackLayout SideBySide(string title, string value)
        {
            var flow = new StackLayout { Orientation = StackOrientation.Horizontal };
            flow.Margin = new Thickness(2);
            flow.Children.Add(new Label { Text = title });
            flow.Children.Add(new Label { Text = value, HorizontalOptions = LayoutOptions.End, TextColor = Color.Black });
            return flow;
        }
    }
}
