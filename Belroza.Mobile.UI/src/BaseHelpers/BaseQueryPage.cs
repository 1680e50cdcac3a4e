/*
 * Builds a query page in one pass: Initialize runs GetExternalData, which awaits Query and then
 * replaces Content with a new layout. Query posts the user's id, the account number and the
 * procedure's url, then one "param" field for each element of param. If no answer comes back, or
 * the server reports an error, the text goes to ErrorLabel. That label is placed just below the
 * optional CustomTitle, above whatever the subclass builds. Subclasses must supply CreateView and
 * CreateFooter; CreateHeader gives an empty stack unless it is overridden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Belroza.Mobile.Services.Settings;
using Belroza.Mobile.UI.Models;
using Xamarin.Forms;

namespace Belroza.Mobile.UI.BaseHelpers
{
    /// <summary>
    /// A page that shows one back-office query of the current account: it posts to the "queries"
    /// url the procedure named by the setting SysVarUrl with param, and builds header, view and
    /// footer from the answer. An error of the server, or no answer, shows in ErrorLabel.
    /// </summary>
    public abstract class BaseQueryPage<T> : BaseContentPage where T : class
    {
        internal string SysVarUrl { get; set; }
        /// <summary>
        /// Each element is sent as its own "param" field, in order; a null element is sent as an
        /// empty string, and a null array sends none.
        /// </summary>
        internal object[] param;
        internal bool HasCustomTitle { get; set; }
        internal View CustomTitle { get; set; }
        internal Label ErrorLabel { get; } = new Label { HorizontalTextAlignment = TextAlignment.Center, IsVisible = false };
        internal Label DateLabel { get; } = new Label { HorizontalTextAlignment = TextAlignment.Center };

        internal Task Initialize()
        {
            return GetExternalData();
        }

        internal async Task GetExternalData()
        {
            IsBusy = true;
            var model = await Query();
            // No model gives the general "queryError" text; otherwise the server's
            // Error.Descripcion is used, and a model that is not a BaseModel gives null, which
            // hides the label.
            var error = model == null ? GetGeneralText("queryError") : (model as BaseModel)?.Error?.Descripcion;
            ErrorLabel.Text = error;
            ErrorLabel.TextColor = UIHelper.GetDangerRed();
            ErrorLabel.IsVisible = !string.IsNullOrEmpty(error);
            DateLabel.Text = DateTime.Now.ToString("dd/MM/yyyy HH:mm");
            (ErrorLabel.Parent as Layout<View>)?.Children.Remove(ErrorLabel);

            // ErrorLabel was just detached from the previous layout, so the Parent check below
            // puts it into this new one on every reload.
            var layout = new StackLayout { Spacing = 0, VerticalOptions = LayoutOptions.FillAndExpand };
            if (HasCustomTitle) layout.Children.Add(CustomTitle);
            if (model != null)
            {
                // Header, view and footer are all built before any of them is added, so a failure
                // in any one leaves only the title and the error label.
                try
                {
                    var header = CreateHeader(model);
                    var view = await CreateView(model);
                    var footer = CreateFooter(model);
                    layout.Children.Add(header);
                    layout.Children.Add(new ScrollView { Content = view, VerticalOptions = LayoutOptions.FillAndExpand });
                    layout.Children.Add(footer);
                }
                catch (Exception)
                {
                    // A description from the server is kept; otherwise the general query error is
                    // shown.
                    ErrorLabel.Text = string.IsNullOrEmpty(error) ? GetGeneralText("queryError") : error;
                    ErrorLabel.IsVisible = true;
                }
            }
            // With a custom title the order is title, ErrorLabel, header, scrolled view, footer;
            // without one, ErrorLabel comes first.
            if (ErrorLabel.Parent == null) layout.Children.Insert(HasCustomTitle ? 1 : 0, ErrorLabel);
            Content = layout;
            IsBusy = false;
        }

        async Task<T> Query()
        {
            var fields = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("id", App.CurrentUser?.IdNumber),
                new KeyValuePair<string, string>("comi", App.AppInfo.AccountNumber.ToString()),
                new KeyValuePair<string, string>("proce", SysVar.GetUrl(SysVarUrl))
            };
            if (param != null)
                fields.AddRange(param.Select(p => new KeyValuePair<string, string>("param", p?.ToString() ?? string.Empty)));
            try
            {
                // Any exception here becomes null, which GetExternalData shows as the general
                // query error.
                return await HttpRequestHelper.PostAsync<T>(SysVar.GetUrl("queries"), new FormUrlEncodedContent(fields));
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The default header is an empty stack, so pages with no header still get a placeholder
        /// child.
        /// </summary>
        internal virtual View CreateHeader(T model)
        {
            return new StackLayout();
        }

        internal abstract Task<View> CreateView(T model);

        internal abstract View CreateFooter(T model);
    }
}
