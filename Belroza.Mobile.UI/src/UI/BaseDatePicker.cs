/*
 * Date picker that can carry a caption and build a default-styled label from it. Without a given
 * format, it shows dates as two-digit day and month plus a four-digit year.
 */
using System;
using Belroza.Mobile.UI.Connectivity;
using Xamarin.Forms;

namespace Belroza.Mobile.UI.UI
{
    /// <summary>
    /// Date picker showing day/month/year by default.
    /// </summary>
    public class BaseDatePicker : DatePicker, ILabeleable
    {
        public string Label { get; set; }

        /// <summary>
        /// Chains to the main constructor with all its defaults, so the picker gets the default
        /// format, no start date and no handler.
        /// </summary>
        public BaseDatePicker(string label) : this()
        {
            Label = label;
        }

        public BaseLabel CreateLabel(string text = null)
        {
            // An explicit text wins over the stored Label; if both are null, null is passed on.
            return new BaseLabel(text ?? Label, Belroza.Model.UI.UIStyle.Default);
        }

        private const string DateFormat = "dd/MM/yyyy";

        /// <summary>
        /// A null or empty dateFormat falls back to DateFormat, and without startDate the picker
        /// keeps its own initial Date.
        /// </summary>
        public BaseDatePicker(
                            DateTime? startDate = null,
                            string dateFormat = null,                            
                            EventHandler<DateChangedEventArgs> dateSelected = null)
        {
            //valor inicial
            if(startDate != null) { this.Date = (DateTime)startDate;  }

            //Formato
            if (!string.IsNullOrEmpty(dateFormat))
                this.Format = dateFormat;
            else
                this.Format = DateFormat;

            //Evento
            if(dateSelected != null) { this.DateSelected += dateSelected; }
        }
    }
}
