/*
 * Shows a logo, a message that an internet connection is needed, and a retry button that replaces
 * the app's main page with a new LoginPage once App.GetSettings succeeds.
 */
using System;
using Belroza.Mobile.UI.Forms.User;
using Xamarin.Forms;
using BaseHelpers = Belroza.Mobile.UI.BaseHelpers;

namespace Belroza.Mobile.UI.Forms.Test
{
	public class NoConnectionPage : ContentPage
	{
		public NoConnectionPage()
		{
			Button retryButton = new Button
			{
				Text = "Reintentar"
			};

			retryButton.Clicked += (sender, args) => {
				// When this returns false nothing happens, so the user stays on this page and can
				// retry.
				if (App.GetSettings(BaseHelpers.Const.Company, BaseHelpers.Const.Version))
				{
					Xamarin.Forms.Application.Current.MainPage = new LoginPage();
				}
			};

			var layout = new StackLayout
			{
				Children = {
					new Image
					{
						Source = "logo.png"
					},
					new Label {
						Text = "Necesita una conexion a internet para poder utilizar nuestra aplicacion."
					},
					retryButton
				}
			};

			Content = layout;
		}
	}
}
