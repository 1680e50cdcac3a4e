/*
 * Builds Xamarin.Forms controls for the app's screens and wires them to data. Factory methods
 * create grids, entries, pickers, switches, date pickers and labels, bind them two-way to a
 * property chosen by an expression on a given binding context, and return the control for the
 * caller to place. Numeric labels pass their bound value through a converter picked by a format
 * type. A handler then either flashes the text bold or colours it by sign whenever the text
 * changes. Colours come from hex strings looked up through SysVar.GetUI, and OxyPlot charts pick a
 * pie or a column series from the signs in the data.
 */
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.Xamarin.Forms;
using System;
using System.Globalization;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using Xamarin.Forms;
using Belroza.Mobile.Services.Settings;
using Belroza.Mobile.UI.BaseHelpers.Converters;
using Belroza.Mobile.UI.Models.General;
using Belroza.Mobile.UI.UI;

namespace Belroza.Mobile.UI.BaseHelpers
{
    /// <summary>
    /// Static helper with no instance state; the only shared data is the public Colors palette.
    /// Handlers attached by the builders capture the control they were attached to, so they live as
    /// long as that control.
    /// </summary>
    public static class UIHelper
    {
        #region Create

        /// <summary>
        /// Crea un grid cn 2 divisiones
        /// </summary>
        public static Grid CreateSideBySideGrid(View firstInput, View secondInput, Thickness? firstThickness = null, Thickness? secondThickness = null)
        {
            // No row or column definitions are declared; the grid creates its columns from the
            // positions used when the children are added.
            Grid grid = new Grid();
            // Each view is wrapped in a ContentView so the optional padding goes on the wrapper,
            // leaving the input view's own padding untouched.
            ContentView firstContainer = new ContentView
            {
                Content = firstInput
            };
            ContentView secondContainer = new ContentView
            {
                Content = secondInput
            };

            if (firstThickness.HasValue)
                firstContainer.Padding = firstThickness.Value;

            if (secondThickness.HasValue)
                secondContainer.Padding = secondThickness.Value;

            // Column 0 then column 1, both in row 0, so the first view sits on the left and the
            // second on the right.
            grid.Children.Add(firstContainer, 0, 0);
            grid.Children.Add(secondContainer, 1, 0);

            return grid;
        }

        /// <summary>
        /// Crea un grid con n grillas
        /// cada control se adapta para quedar enfilados al mismo nivel
        /// </summary>
        public static Grid CreateOneRowGrid(List<View> inputs)
        {
            // Zero row and column spacing keeps the views flush against each other across the row.
            Grid grid = new Grid()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                RowSpacing = 0,
                ColumnSpacing = 0
            };

            // Each view goes into the next column of row 0 in list order, so three views occupy
            // columns 0, 1 and 2. An empty list returns an empty grid.
            int index = 0;
            foreach (var input in inputs)
            {
                grid.Children.Add(input, index, 0);
                index++;
            }

            return grid;
        }

        /// <summary>
        /// Crea un texto editable bindeado a una propiedad del binding, 
        /// también espera el placeholder, keyboard y un background color
        /// </summary>
        public static BaseEntry CreateBindedEntry<T>(string placeHolder,
            Expression<Func<T, object>> property,
            T bindContext,
            bool isNumeric = false,
            Keyboard keyboard = null,
            Color? backgroundColor = null,
            IValueConverter converter = null,
            TextAlignment horizontalTextAlignment = TextAlignment.Start,
            int fontSize = 16, string stringFormat = null)
        {
            // A null keyboard falls back to Keyboard.Default, so callers can pass null for the
            // ordinary text keyboard.
            var entry = new BaseEntry(placeHolder)
            {
                HorizontalTextAlignment = horizontalTextAlignment,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Keyboard = keyboard ?? Keyboard.Default,
                FontSize = fontSize
            };
            // The binding is attached before the context exists and resolves once BindingContext
            // is assigned on the next line; converter and stringFormat are handed to SetBinding
            // unchanged.
            entry.SetBinding(Entry.TextProperty, property, BindingMode.TwoWay, converter, stringFormat);
            entry.BindingContext = bindContext;

            if (backgroundColor != null)
                entry.BackgroundColor = backgroundColor.Value;

            // For numeric entries, text of exactly "0" is cleared on focus so typing starts in an
            // empty field rather than after the zero. Any other text, such as "0.0" or "10", is
            // left as it is.
            if (isNumeric)
            {
                entry.Focused += (s, e) =>
                {
                    if (entry.Text == "0")
                        entry.Text = string.Empty;
                };
            }

            return entry;
        }

        /// <summary>
        /// Verifica que un objeto sea de tipo numérico
        /// </summary>
        public static bool IsNumber(this object value)
        {
            // Only boxed built-in numeric types match. Null, char, bool and numeric strings such
            // as "12" give false, while a nullable int that holds a value is boxed as int and
            // matches.
            return value is sbyte
                    || value is byte
                    || value is short
                    || value is ushort
                    || value is int
                    || value is uint
                    || value is long
                    || value is ulong
                    || value is float
                    || value is double
                    || value is decimal;
        }


        /// <summary>
        /// Genera un etiqueta para editar un entry que solo aparece
        /// cuando el entry está activo o focused
        /// </summary>
        public static Label EntryLabel(this Entry entry, bool hidden = true, bool centered = false)
        {
            // The label copies the placeholder as it is now; a later change to the entry's
            // placeholder does not reach the label.
            var label = new Label
            {
                Text = entry.Placeholder,
                IsVisible = !hidden
            };

            if (centered)
                label.VerticalOptions = new LayoutOptions(LayoutAlignment.Center, true);

            // With hidden false, the label is visible from the start and no handler is attached,
            // so it stays visible regardless of focus.
            if (hidden)
            {
                //mostrar el label cuando el entry está focused
                entry.PropertyChanged += (sender, args) =>
                {
                    // The property name is matched as a string. The label's visibility then
                    // follows every focus change, shown when focus is gained and hidden when it is
                    // lost.
                    if (args.PropertyName == "IsFocused")
                        label.IsVisible = entry.IsFocused;
                };
            }

            return label;
        }

        /// <summary>
        /// Crea un datepicker bindeado a una propiedad del binding y que 
        /// contine un valor default
        /// </summary>
        public static DatePicker CreateBindedDatePicker<T>(Expression<Func<T, object>> property,
            T bindContext, DateTime defaultDate, Color? backgroundColor = null)
        {
            var datePicker = new DatePicker()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Format = "dd/MM/yyyy"
            };
            datePicker.SetBinding(DatePicker.DateProperty, property, BindingMode.TwoWay);
            datePicker.BindingContext = bindContext;
            // The date is set after the binding and the context, so the two-way binding writes
            // defaultDate back into the bound property and replaces whatever value the context
            // held.
            datePicker.Date = defaultDate;

            if (backgroundColor != null)
                datePicker.BackgroundColor = backgroundColor.Value;

            return datePicker;
        }

        /// <summary>
        /// Crea una seleccion bindeado a una propiedad del binding, 
        /// por medio de una lista de opciones
        /// en este caso la seleccion siempre devuelve el index
        /// </summary>
        public static BasePicker<string> CreateBindedPicker<T>(Expression<Func<T, object>> property, T bindContext, List<string> items, int? selectedIndex = null, Color? backgroundColor = null, string placeHolder = null)
        {
            var picker = new BasePicker<string>(placeHolder, items);
            // SelectedIndex is an int, so the bound property receives the position of the chosen
            // item in items, not its text.
            picker.SetBinding(Picker.SelectedIndexProperty, property, BindingMode.TwoWay);
            picker.BindingContext = bindContext;
            // As with the date picker, an explicit index is set after the context is assigned, so
            // the two-way binding writes it into the bound property.
            if (selectedIndex != null)
                picker.SelectedIndex = selectedIndex.Value;

            if (backgroundColor != null)
                picker.BackgroundColor = backgroundColor.Value;

            return picker;
        }

        /// <summary>
        /// Crea una seleccion bindeado a una propiedad del binding, 
        /// por medio de un switch
        /// </summary>
        public static Switch CreateBindedSwitch<T>(Expression<Func<T, object>> property, T bindContext, int? selectedIndex = null, Color? backgroundColor = null)
        {
            var s = new Switch();
            // IsToggled is bound two-way, so flipping the switch updates the bound property and
            // changes to the property move the switch.
            s.SetBinding(Switch.IsToggledProperty, property, BindingMode.TwoWay);
            s.BindingContext = bindContext;

            if (backgroundColor != null)
                s.BackgroundColor = backgroundColor.Value;

            return s;
        }

        /// <summary>
        /// Obtiene un label bindeado a una propiedad del contexto
        /// </summary>
        public static Label CreateBindedLabel<T>(Expression<Func<T, object>> property, T bindContext)
        {
            Label label = new Label()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };
            label.SetBinding(Label.TextProperty, property, BindingMode.TwoWay);
            label.BindingContext = bindContext;
            return label;
        }


        /// <summary>
        /// Crea un label y configura las opciones más frecuentes
        /// </summary>
        public static Label CreateLabel(string text,
            TextAlignment textAlignment,
            bool bold = false,
            Color? textColor = null,
            Color? bgColor = null,
            GestureRecognizer gestureRecognizer = null,
            int fontSize = 12,
            TextAlignment? verticalTextAlignment = null)
        {
            // Null colours fall back to Color.Default, which leaves the platform's own text and
            // background colours in place.
            var label = new Label()
            {
                Text = text,
                HorizontalTextAlignment = textAlignment,
                FontAttributes = bold ? FontAttributes.Bold : FontAttributes.None,
                BackgroundColor = bgColor ?? Color.Default,
                TextColor = textColor ?? Color.Default,
                FontSize = fontSize
            };

            if (verticalTextAlignment.HasValue)
                label.VerticalTextAlignment = verticalTextAlignment.Value;

            // At most one recognizer can be attached through this method; passing null attaches
            // none.
            if (gestureRecognizer != null)
                label.GestureRecognizers.Add(gestureRecognizer);

            return label;
        }

        /// <summary>
        /// Cuando un entry es completado, fija la propiedad
        /// IsFocused de un entry siguiente
        /// </summary>
        public static void SetNextEntry(this Entry entry, Entry nextEntry)
        {
            // Each call adds another handler. Chaining calls a to b and then b to c moves focus
            // down a form as each entry is completed.
            entry.Completed += (s, e) =>
            {
                nextEntry.Focus();
            };
        }

        /// <summary>
        /// Crea una etiqueta con el texto y el color de borde
        /// </summary>
        public static ContentView CreateLabelWithBorder(string text,
            TextAlignment textAlignment,
            int borderSize,
            Color borderColor,
            int padding,
            bool bold = false,
            Color? textColor = null,
            Color? bgColor = null,
            GestureRecognizer gestureRecognizer = null,
            int fontSize = 12,
            TextAlignment? verticalTextAlignment = null)
        {
            // The border is drawn by nesting views. The outer view is filled with the border
            // colour, and its borderSize padding on all sides leaves a ring of that colour visible
            // around the inner view. For example, borderSize 1 with padding 5 gives a 1-unit
            // border with 5 units of space between the border and the text.
            var containerBorder = new ContentView()
            {
                Padding = new Thickness(borderSize),
                BackgroundColor = borderColor
            };

            var container = new ContentView()
            {
                BackgroundColor = bgColor ?? Color.White,
                Padding = new Thickness(padding),
                Content = CreateLabel(text, textAlignment, bold, textColor, bgColor,
                    gestureRecognizer, fontSize, verticalTextAlignment)
            };

            containerBorder.Content = container;

            return containerBorder;
        }

        /// <summary>
        /// crea un label con formato de numero (positivo y negativo)
        /// </summary>
        public static ContentView CreateLabel<T>(Expression<Func<T, object>> field,
            FormatType format, Color backgroundColor,
            TextAlignment textAlignment = TextAlignment.End,
            T bindingcontext = default(T),
            int fontSize = 12, bool variationColor = false, Color? textColor = null,
            LayoutOptions? horizontalOptions = null, Thickness? thickness = null, bool bold = false)
        {
            // Text colour defaults to black here, whereas the plain CreateLabel leaves
            // Color.Default when no colour is given.
            var label = new Label()
            {
                HorizontalTextAlignment = textAlignment,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = textColor ?? Color.Black,
                FontSize = fontSize
            };

            // The format picks the converter that turns the bound value into text. Some formats
            // share a converter, such as Decimal with money_format and Variation with
            // percent_format. Any other format binds the raw value with no converter.
            switch (format)
            {
                case FormatType.Decimal:
                case FormatType.money_format:
                    label.SetBinding(Label.TextProperty, field, BindingMode.TwoWay, converter: new DecimalConverter());
                    break;

                case FormatType.Integer:
                    label.SetBinding(Label.TextProperty, field, BindingMode.TwoWay, converter: new IntegerConverter());
                    break;

                case FormatType.Variation:
                case FormatType.percent_format:
                    label.SetBinding(Label.TextProperty, field, BindingMode.TwoWay, converter: new VariationConverter());
                    break;

                case FormatType.Money:
                    label.SetBinding(Label.TextProperty, field, BindingMode.TwoWay, converter: new CurrencyConverter());
                    break;

                case FormatType.MoneyDecimal:
                    label.SetBinding(Label.TextProperty, field, BindingMode.TwoWay, converter: new MoneyDecimalConverter());
                    break;

                default:
                    label.SetBinding(Label.TextProperty, field, BindingMode.TwoWay);
                    break;
            }

            // Variation format, or the variationColor flag with any format, colours the text by
            // sign; every other label only flashes bold. Both handlers reset FontAttributes to
            // None 500 ms after a text change they act on, so the bold option below lasts only
            // until that happens.
            if (format == FormatType.Variation | variationColor)
                ColorByVariation(label);
            else
                FlashBold(label);

            if (bold)
                label.FontAttributes = FontAttributes.Bold;

            // The wrapper holds the padding and the background colour. Its default padding is 2
            // units horizontally and 0 vertically.
            var container = new ContentView
            {
                Padding = thickness ?? new Thickness(2, 0),
                Content = label,
                BackgroundColor = backgroundColor
            };

            if (horizontalOptions != null)
                container.HorizontalOptions = horizontalOptions.Value;

            // The context is assigned after the handlers are attached, so the first bound text
            // already triggers them. For a reference type T, passing nothing leaves the context
            // unset, and the label then inherits a context from its parent.
            if (bindingcontext != null)
                label.BindingContext = bindingcontext;

            return container;
        }

        /// <summary>
        /// Binds the layout's background colour to a field through
        /// VariationBackgroundColorConverter. The layout starts empty, and the caller adds its
        /// children.
        /// </summary>
        public static StackLayout CreateBackgroundLayout<T>(Expression<Func<T, object>> field, T bindingcontext = default(T))
        {
            var container = new StackLayout()
            {
                Padding = new Thickness(2, 0)
            };

            container.SetBinding(VisualElement.BackgroundColorProperty, field, BindingMode.TwoWay, converter: new VariationBackgroundColorConverter());

            // As in CreateLabel, omitting the context for a reference type lets the layout inherit
            // one from its parent.
            if (bindingcontext != null)
                container.BindingContext = bindingcontext;

            return container;
        }

        #endregion Create

        #region code changes

        /// <summary>
        /// Each text update flashes the label bold for 500 ms so changed figures stand out.
        /// </summary>
        public static void FlashBold(Label ctrl)
        {
            // Each Text change sets bold and starts a one-shot timer; returning false stops the
            // timer from repeating. When changes arrive less than 500 ms apart, each starts its
            // own timer, and the earliest timer to fire clears bold.
            ctrl.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "Text")
                {
                    ctrl.FontAttributes = FontAttributes.Bold;
                    Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
                    {
                        ctrl.FontAttributes = FontAttributes.None;
                        return false;
                    });
                }
            };
        }

        /// <summary>
        /// Colours a label by the sign of the number in its text using the neutralBlue,
        /// successGreen and dangerRed UI keys, then flashes it bold for 500 ms. Zero picks
        /// neutralBlue, any positive value successGreen and any negative value dangerRed.
        /// </summary>
        public static void ColorByVariation(Label variation)
        {
            variation.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "Text" && variation.Text != null)
                {
                    // The text is read as a decimal in the current culture once any "%" or "$" is
                    // removed, separators and currency sign allowed; text that doesn't read keeps
                    // its colour. For example, "-3.5%" parses to -3.5 and shows red.
                    if (!decimal.TryParse(variation.Text.Replace("%", "").Replace("$", ""), NumberStyles.Currency, CultureInfo.CurrentCulture, out var value))
                        return;

                    if (value == 0)
                    {
                        variation.TextColor = GetUIColor("neutralBlue");
                    }

                    else if (value > 0)
                    {
                        variation.TextColor = GetUIColor("successGreen");
                    }

                    else
                    {
                        variation.TextColor = GetUIColor("dangerRed");
                    }

                    // Bold and the timer are reached only when the text parsed. Null or unreadable
                    // text neither changes colour nor flashes.
                    variation.FontAttributes = FontAttributes.Bold;

                    Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
                    {
                        variation.FontAttributes = FontAttributes.None;
                        return false;
                    });
                }
            };
        }

        #endregion code changes

        #region Colors

        /// <summary>
        /// Each colour getter reads a hex string from SysVar.GetUI by key and converts it with
        /// Color.FromHex on every call. This getter and GetAccentColor read the same key, and so do
        /// GetBackgroundHeader and GetPrimaryColor.
        /// </summary>
        public static Color GetSubHeaderBackColor()
        {
            return Color.FromHex(SysVar.GetUI("accentColor"));
        }

        public static Color GetUIColor(string code)
        {
            return Color.FromHex(SysVar.GetUI(code));
        }

        /// <summary>
        /// The two-argument form passes a parent key together with the code to SysVar.GetUI.
        /// </summary>
        public static Color GetUIColor(string parent, string code)
        {
            return Color.FromHex(SysVar.GetUI(parent, code));
        }

        public static Color GetBackgroundHeader()
        {
            return Color.FromHex(SysVar.GetUI("primaryColor"));
        }

        public static Color GetPrimaryColor()
        {
            return Color.FromHex(SysVar.GetUI("primaryColor"));
        }

        public static Color GetAccentColor()
        {
            return Color.FromHex(SysVar.GetUI("accentColor"));
        }

        public static Color GetBackgroundButton()
        {
            return Color.FromHex(SysVar.GetUI("buttonBackgroundColor"));
        }

        public static Color GetTextColorButton()
        {
            return Color.FromHex(SysVar.GetUI("buttonTextColor"));
        }

        public static Color GetBackground()
        {
            return Color.FromHex(SysVar.GetUI("backgroundColor"));
        }

        public static Color GetDangerRed()
        {
            return Color.FromHex(SysVar.GetUI("dangerRed"));
        }

        public static Color GetSuccessGreen()
        {
            return Color.FromHex(SysVar.GetUI("successGreen"));
        }

        public static Color GetDisabledColor()
        {
            return Color.FromHex(SysVar.GetUI("disabledButton"));
        }

        /// <summary>
        /// Fixed white rather than read from settings; CreateTotalLayout uses it for text on the
        /// header background.
        /// </summary>
        public static Color GetBackgroundHeaderContrast()
        {
            return Color.White;
        }

        /// <summary>
        /// With goBack true, a left arrow comes before the text and there is no right arrow; with
        /// false, only a right arrow follows the text. The tap recognizer sits on the whole layout,
        /// so tapping the text, either arrow or the padding raises eventHandler.
        /// </summary>
        public static StackLayout CreatePanelSelector(string text, EventHandler eventHandler, bool goBack = false)
        {
            StackLayout layout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = GetSubHeaderBackColor(),
                Padding = new Thickness(10),
                Spacing = 0
            };

            if (goBack)
                layout.Children.Add(new Image { Source = "leftArrow.png", WidthRequest = 20, HorizontalOptions = LayoutOptions.Start });

            layout.Children.Add(new Label
            {
                Text = text,
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 16
            });

            if (!goBack)
                layout.Children.Add(new Image { Source = "rightArrow.png", WidthRequest = 20, HorizontalOptions = LayoutOptions.End });

            TapGestureRecognizer tap = new TapGestureRecognizer();
            tap.Tapped += eventHandler;
            layout.GestureRecognizers.Add(tap);

            return layout;
        }

        public static Label CreateDateLabel(string date)
        {
            // The date string is shown exactly as given, with no parsing or reformatting, centred
            // in the primary colour.
            return new Label
            {
                IsVisible = true,
                TextColor = GetPrimaryColor(),
                FontSize = 12,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Text = date
            };
        }

        public static StackLayout CreateTotalLayout(string label, decimal total, int fontSize = 20, int heightThickness = 10)
        {
            // In the amount's format string, "$" is not a custom numeric specifier, so it is
            // copied literally in front of the number formatted by SysVar.DecimalFormat. The name
            // label sits at the start and EndAndExpand pushes the amount to the far edge.
            var desc = new StackLayout
            {
                Padding = new Thickness(30, heightThickness),
                BackgroundColor = GetBackgroundHeader(),
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new Label
                    {
                        TextColor = GetBackgroundHeaderContrast(),
                        FontSize = fontSize,
                        HorizontalOptions = LayoutOptions.Start,
                        Text = label,
                        FontAttributes = FontAttributes.Bold
                    },
                    new Label
                    {
                        TextColor = GetBackgroundHeaderContrast(),
                        FontSize = fontSize,
                        HorizontalOptions = LayoutOptions.EndAndExpand,
                        Text = total.ToString("$" + SysVar.DecimalFormat),
                        FontAttributes = FontAttributes.Bold
                    }
                }
            };

            return desc;
        }

        public static StackLayout CreateFromDateToDatePanel(DatePicker startDatePicker, DatePicker endDatePicker)
        {
            // The panel places the caller's two pickers between fixed Spanish labels; the caller
            // keeps the picker references to read the chosen dates.
            return new StackLayout
            {
                BackgroundColor = Color.White,
                Spacing = 1,
                Padding = new Thickness(5),
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    new Label
                    {
                        Text = "Desde Fecha",
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.End,
                        FontSize=15
                    },
                    startDatePicker,
                    new Label
                    {
                        Text = "Hasta",
                        VerticalOptions = LayoutOptions.Center,
                        FontSize=15
                    },
                    endDatePicker
                }
            };
        }

        #endregion Colors

        #region global props & methods

        public static int GetFontSize()
        {
            // iOS gets a font size of 14 and every other platform 16.
            return Device.OS == TargetPlatform.iOS ? 14 : 16;
        }

        /// <summary>
        /// Builds a chart of the figures. With NotSet the type is chosen from the data: any
        /// negative value gives bars, since a pie has no negative slice, otherwise a pie. For bars,
        /// data must hold at least one item, because Max on an empty sequence throws
        /// InvalidOperationException.
        /// </summary>
        public static PlotView GetChart(string chartTitle, List<ChartData> data, ChartType chartType = ChartType.NotSet)
        {
            var model = new PlotModel { Title = chartTitle };

            // The choice only depends on the sign of the values. For example {5, -2} gives bars
            // and {5, 2} gives a pie.
            if (chartType == ChartType.NotSet)
                chartType = data.Any(x => x.Value < 0) ? ChartType.BarChart : ChartType.PieChart;

            ItemsSeries series;

            // Bars need a category axis along the bottom and a value axis on the left. A legend
            // font size of zero hides the legend text.
            if (chartType == ChartType.BarChart)
            {
                CategoryAxis categories;
                LinearAxis yAxis;
                series = GetColumnSeries(data, out categories, out yAxis);

                model.Axes.Add(categories);
                model.Axes.Add(yAxis);
                model.LegendFontSize = 0;
            }
            else
            {
                // A pie needs no axes; its legend is placed at the top centre.
                series = GetPieSeries(data);
                model.LegendPosition = LegendPosition.TopCenter;
            }

            model.Series.Add(series);

            // The chart has a fixed requested height of 200 units and fills the available width.
            PlotView chart = new PlotView
            {
                Model = model,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                HeightRequest = 200,
                BackgroundColor = Color.White
            };

            return chart;
        }

        private static ColumnSeries GetColumnSeries(List<ChartData> data, out CategoryAxis categories, out LinearAxis yAxis)
        {
            // An empty LabelField plus one empty label per bar leaves the category axis with no
            // visible names.
            categories = new CategoryAxis { Position = AxisPosition.Bottom, Key = "categories", LabelField = "" };
            // The axis top is 30% above the tallest bar so the outside labels have room. For
            // example, a largest absolute value of 100 gives a maximum of 130. A y-axis font size
            // of zero hides the tick labels.
            yAxis = new LinearAxis { Position = AxisPosition.Left, Maximum = Convert.ToDouble(data.Max(x => Math.Abs(x.Value)) * 1.3M), FontSize = 0 };

            var barSeries = new ColumnSeries
            {
                LabelPlacement = LabelPlacement.Outside,
                LabelFormatString = "{0:#,###,##0}"
            };

            var index = 0;
            foreach (var item in data)
            {
                // Bars always point up: a negative value is drawn at its absolute height and is
                // told apart only by the red colour from GetChartItemColor. For example, -40
                // becomes a red bar of height 40, sitting at category index 0, 1, 2 and so on in
                // data order.
                ColumnItem barItem = new ColumnItem(item.Value < 0 ? Convert.ToDouble(item.Value * -1) : Convert.ToDouble(item.Value), index);
                barItem.Color = GetChartItemColor(item.Color, item.Value, index);
                barSeries.Items.Add(barItem);
                // One empty label per item keeps the number of axis categories equal to the number
                // of bars.
                categories.Labels.Add(string.Empty);
                index++;
            }

            return barSeries;
        }

        private static PieSeries GetPieSeries(List<ChartData> data)
        {
            PieSeries pie = new PieSeries();

            int currentColor = 0;
            foreach (var item in data)
            {
                // Slice size is the raw value. NotSet never picks a pie for data with negatives,
                // but an explicit PieChart passes negative values through unchanged.
                PieSlice slice = new PieSlice(item.Name, Convert.ToDouble(item.Value))
                {
                    IsExploded = true,
                    Fill = GetChartItemColor(item.Color, item.Value, currentColor)
                };

                pie.Slices.Add(slice);
                currentColor++;
            }

            // Empty formats and zero tick lengths turn off the slice labels and their leader
            // ticks.
            pie.LegendFormat = "";
            pie.OutsideLabelFormat = "";
            pie.TickHorizontalLength = 0;
            pie.TickRadialLength = 0;
            pie.LabelField = "";
            pie.InsideLabelFormat = "";
            pie.InsideLabelColor = Color.Red.ToOxyColor();

            return pie;
        }

        private static OxyColor GetChartItemColor(string color, decimal value, int index)
        {
            // Order matters: a negative value is red even when the item names its own colour.
            // Otherwise the item's hex colour is used, and only when it has none does the palette
            // apply.
            if (value < 0)
                return Color.Red.ToOxyColor();

            if (!string.IsNullOrEmpty(color))
                return Color.FromHex(color).ToOxyColor();

            // Subtracting 10 until the index drops below 10 works as modulo 10 for the
            // non-negative indexes the callers pass. For example, index 23 becomes 3, so items 3,
            // 13 and 23 share a colour.
            while (index >= 10)
                index = index - 10;

            return Color.FromHex(Colors[index]).ToOxyColor();
        }

        /// <summary>
        /// Palette chosen by item position for items with no colour of their own. The array is
        /// public and its entries can be replaced, which changes the colours of charts built
        /// afterwards.
        /// </summary>
        public static string[] Colors =
        {
            "#597abd",
            "#70b62b",
            "#ed6d40",
            "#328aca",
            "#f49800",
            "#36b07a",
            "#fbab00",
            "#328aca",
            "#f49800",
            "#ed6d40",
            "#70b62b",
        };

        #endregion global props & methods
    }
}
