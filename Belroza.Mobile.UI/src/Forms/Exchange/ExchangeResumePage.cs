/*
 * Shows a modal summary of a currency exchange order and lets the user send it before a countdown
 * runs out. The constructor builds the rows from the order model and starts a one-second timer
 * that disables the send button when it expires. Pressing send locks both buttons and calls
 * GetExternalData. That method posts the order, or reads an embedded JSON file in demo mode, then
 * fills the icon, result and message views. An accepted order navigates back to the exchange page
 * through ClearOrder.
 */
using System;
using System.Globalization;
using Belroza.Mobile.Services.Settings;
using Xamarin.Forms;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using Belroza.Mobile.UI.BaseHelpers;
using Belroza.Mobile.UI.Models.Exchange;
using Belroza.Mobile.UI.Models.Orders;
using Belroza.Mobile.UI.UI;
using Belroza.Model.UI;
using Newtonsoft.Json;

namespace Belroza.Mobile.UI.Forms.Exchange
{
	public class ExchangeResumePage: BaseContentPage
	{
		/// <summary>
		/// The icon, result and message views start hidden and are only shown once GetExternalData
		/// has an outcome to report.
		/// </summary>
		readonly Image _icon;
		readonly Label _message;
		readonly Label _result;

		readonly BaseButton _returnBtn;
		readonly BaseButton _sendBtn;

		/// <summary>
		/// Its IsVisible is bound to this page's IsBusy, so it only shows while a send is in
		/// flight.
		/// </summary>
		internal ActivityIndicator FormActivityIndicator;

		public ExchangeResumePage(ExchangeOrderModel model)
		{
			_icon = new Image
			{
				IsVisible = false,
				HeightRequest = 50
			};
			_message = new Label
			{
				HorizontalTextAlignment = TextAlignment.Center,
				IsVisible = false
			};

			_result = new Label
			{
				HorizontalTextAlignment = TextAlignment.Center,
				IsVisible = false
			};
			FormActivityIndicator = new ActivityIndicator();

			var timer = new Label();

			//iniciar el timer que deshabilita el envido del pedido
			var counter = 0;
			// Seconds the user has to send the order. Example: 30 makes the label count 29, 28 and
			// so on down to 0, then show the end text.
			var maxCounter = Convert.ToInt16(SysVar.GetClient("exchangeTimer"));

			// The callback reads the _sendBtn field, which is assigned further down in the
			// constructor. The first tick comes a second later, so the field is set by then.
			// Returning true keeps the timer running and false stops it.
			Device.StartTimer(TimeSpan.FromSeconds(1), () =>
			{
				counter++;
				// With a zero limit no countdown is shown, and the first tick ends the timer
				// because 1 is not less than 0.
				if(maxCounter != 0)
					timer.Text = string.Format(GetText("timerLabel"), (maxCounter - counter));

				if (counter < maxCounter) return true;

				timer.Text = GetText("timerEnds");
				// Once time is up the order can no longer be sent from this page.
				_sendBtn.IsEnabled = false;
				return false;
			});

			FormActivityIndicator.IsRunning = true;
			FormActivityIndicator.IsEnabled = true;
			FormActivityIndicator.BindingContext = this;
			FormActivityIndicator.Color = UIHelper.GetPrimaryColor();
			FormActivityIndicator.SetBinding(IsVisibleProperty,"IsBusy");

			_sendBtn = new BaseButton(GetText("sendButton"), UIStyle.Success);
			_returnBtn = new BaseButton(GetText("goBackButton"), UIStyle.Danger);

			//Acciones
			_sendBtn.Clicked += async (sender, args) =>
			{
				_sendBtn.IsEnabled = false;
				_returnBtn.IsEnabled = false;
				IsBusy = true;
				// The countdown label is hidden so it does not tick on screen while the request
				// runs. The timer itself keeps counting.
				timer.IsVisible = false;
				await GetExternalData(model);
			};

			_returnBtn.Clicked += async (sender, args) =>
			{
				// Both buttons are re-enabled before the modal is popped.
				_sendBtn.IsEnabled = true;
				_returnBtn.IsEnabled = true;
				await Navigation.PopModalAsync();
			};

			//Titulo
			Title = GetText("title");
			// An Operacion value of 2 is treated as a buy. It drives the green or red banner and
			// the buy or sell text, and any other value shows as a sell.
			var isBuy = model.Order.Operacion == 2;
			var panelControl = new StackLayout {BackgroundColor = UIHelper.GetUIColor("backgroundColor")};
			// The panel selector's tap also closes the modal, the same as the return button.
			panelControl.Children.Add(UIHelper.CreatePanelSelector(GetText("title"), (s, e) => Navigation.PopModalAsync(), true));
			panelControl.Children.Add(new StackLayout
			{
				Padding = new Thickness(5),
				BackgroundColor = Color.White,
				Children =
				{
					new StackLayout
					{
						Padding = new Thickness(0),
						BackgroundColor = Color.White,
						Children =
						{
							//LabelSubtitle
							new StackLayout
							{
								Padding = new Thickness(2, 6),
								BackgroundColor = isBuy ? UIHelper.GetUIColor("successGreen"): UIHelper.GetUIColor("dangerRed"),
								Children =
								{
									new Label
									{
										Text = isBuy ? GetText("buy"): GetText("sell"),
										TextColor = Color.White,
										FontSize = 25,
										HorizontalTextAlignment = TextAlignment.Center,
										HorizontalOptions = LayoutOptions.FillAndExpand
									}
								},
							},

							//Comitente
							CreateLabelText("Comitente", App.AppInfo.AccountNumber.ToString()),
							
							//OperationBuySell
							CreateLabelText(GetText("operation"),isBuy ? "Compra" : "Venta"),

							//Price
							CreateLabelText(GetText("price"),model.Order.Cotizacion.ToString(SysVar.DecimalFormat)),

							//Amount Pesos
							CreateLabelText(GetText("amountPesos"),model.Order.ImporteEnPesos.ToString(SysVar.DecimalFormat)),

							//Amount Dolares
							CreateLabelText(GetText("amountDollar"),model.Order.ImporteEnDolares.ToString(SysVar.DecimalFormat)),

							//Terms
							UIHelper.CreateLabelWithBorder(
								text: GetText("terms"), textAlignment: TextAlignment.Center, borderSize: 0, borderColor: UIHelper.GetUIColor("infoBlueBack"), padding: 5,
								fontSize: 12,
								bgColor: UIHelper.GetUIColor("infoBlueBack"),
								textColor: UIHelper.GetUIColor("infoBlue")),

							//imagen
							_icon,
							_result,
							_message,
							timer,
							FormActivityIndicator,
							//Buttons
							UIHelper.CreateSideBySideGrid(_sendBtn, _returnBtn)			
						}
					}
				}
			});
			Content = panelControl;
		}

		/// <summary>
		/// Se aceptó la oferta
		/// </summary>
		/// <returns></returns>
		async Task GetExternalData(ExchangeOrderModel Model)
		{
			IsBusy = true;
			_sendBtn.IsEnabled = false;

			// The amounts are the verified ones this page shows, written with a dot whatever the
			// culture.
			var datos = string.Format("Comitente:{0}, Fecha: \"{1:yyyyMMdd}\", ", App.AppInfo.AccountNumber, DateTime.Today)
				+ string.Format(CultureInfo.InvariantCulture, "ImportePesos:{0}, ImporteDolares: {1}, ", Model.Order.ImporteEnPesos, Model.Order.ImporteEnDolares)
				+ string.Format(CultureInfo.InvariantCulture, "Cotizacion: {0}, ", Model.Order.Cotizacion)
				+ string.Format("Operacion: {0}, Verified: true", Model.Order.Operacion);

			//Datos que recibe el servicio

			try
			{
				ResponseOrden  result;

				// In demo mode no request is made, and the canned response from the embedded
				// resource goes through the same result handling below.
				if (App.Demo)
				{

					// A missing resource or bad JSON throws here, and the catch block reports it
					// as a query error.
					using (var stream = new System.IO.StreamReader(IntrospectionExtensions.GetTypeInfo(typeof(App)).Assembly.GetManifestResourceStream("Belroza.Mobile.UI.Demo.EstadoOrdenes.json")))
					{
						result = JsonConvert.DeserializeObject<ResponseOrden>(stream.ReadToEnd ());
					}
				}
				else
				{
					// The service gets three form fields: the user's id number, the dollar flag,
					// and the datos string wrapped in braces.
					var content = new FormUrlEncodedContent(
						new[] {
							new System.Collections.Generic.KeyValuePair<string, string> ("id", App.CurrentUser.IdNumber),
							new System.Collections.Generic.KeyValuePair<string, string> ("isDolar", Model.Order.IsDolar.ToString()),
							new System.Collections.Generic.KeyValuePair<string, string> ("datos", "{"+datos+"}")
						});
					result = await HttpRequestHelper.PostAsync<ResponseOrden>(SysVar.GetUrl("DollarOrder"), content);
				}

				// Without a response only the failure is shown, and the return button is the way
				// out.
				if(result?.Result == null)
				{
					_message.Text = result?.Error?.Descripcion ?? GetGeneralText("queryError");
					_message.IsVisible = true;
					return;
				}

				_message.IsVisible = true;
				_result.IsVisible = true;
				_icon.IsVisible = true;

				if (result.Result.Accepted)
				{
					// The service text is trimmed of its "ORDEN ACEPTADA " prefix and any "[]"
					// before it is shown. A null message leaves the label empty.
					_message.Text = result.Result.AcceptMessage?.Replace("ORDEN ACEPTADA ", "").Replace("[]","");
					_result.Text = "ORDEN ACEPTADA";
					_icon.Source = "ok.png";
					// After acceptance the app switches to the exchange page, so the result is
					// only briefly visible.
					ClearOrder();
				}
				else
				{
					_icon.Source = "rejected.png";
					_result.Text = "ORDEN RECHAZADA";
					// The "ORDEN RECHAZADA" prefix with its newline is removed. The page stays
					// open and only the return button will be re-enabled.
					_message.Text = result.Result.ErrorMessage?.Replace("ORDEN RECHAZADA\n", "").Replace("[]","");
				}

			}
			catch (Exception)
			{
				// Any exception from the request, parsing or the demo read ends up here with the
				// generic error text.
				_message.Text = GetGeneralText("queryError");
				_message.IsVisible = true;
			}
			finally
			{
				// The return button is re-enabled whatever the outcome, so the user can always
				// leave the page. The send button stays disabled: the quote is verified anew.
				_returnBtn.IsEnabled = true;
				IsBusy = false;
			}
		}


		void ClearOrder()
		{
			App.SetPage("ExchangePage");
		}

		/// <summary>
		/// Builds one summary row with a gray caption and a bold value. The caption expands toward
		/// its right edge and the value toward its left, so the two sit side by side.
		/// </summary>
		Grid CreateLabelText(string label,string value)
		{
			var size = 18;
			var labelText = new Label
			{
				Text = label,
				FontSize = size,
				TextColor = Xamarin.Forms.Color.Gray,
				HorizontalTextAlignment = TextAlignment.Start,
				HorizontalOptions = LayoutOptions.EndAndExpand
			};

			// The value is upper-cased with the current culture, so "Compra" shows as "COMPRA".
			var valueText = new Label
			{
				Text = value.ToUpper(),
				FontSize = size,
				TextColor = Color.Black,
				FontAttributes = FontAttributes.Bold,
				HorizontalTextAlignment = TextAlignment.Start,
				HorizontalOptions = LayoutOptions.StartAndExpand,
			};
			return UIHelper.CreateSideBySideGrid(labelText, valueText, new Thickness(10,2), new Thickness(10,2));

		}

	}
}
