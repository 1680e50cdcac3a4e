/*
 * Picker over a typed item list that keeps its placeholder as caption text for BaseCard.
 */
using System.Collections.Generic;
using Belroza.Mobile.UI.Connectivity;
using Belroza.Model.UI;
using Xamarin.Forms;

namespace Belroza.Mobile.UI.UI
{
    public class BasePicker<T> : Picker, ILabeleable
    {
        public string Label { get; set; }

        public BasePicker(string placeHolder,                          
                          List<T> items, 
                          int? selectedIndex = null,
                          System.EventHandler selectedIndexChanged = null)
        {
            // The handler is attached before the items and index are set, so assigning
            // selectedIndex here can already raise it.
            if (selectedIndexChanged != null) this.SelectedIndexChanged += selectedIndexChanged;
            this.Label = placeHolder;
            this.ItemsSource = items;
            if(selectedIndex != null) { this.SelectedIndex = (int)selectedIndex; }
        }

        public T GetValue()
        {
            // With nothing selected this returns default(T), such as 0 for BasePicker<int> or null
            // for reference types.
            return (T)(SelectedItem ?? default(T));
        }

        public BaseLabel CreateLabel(string text =  null)
        {
            return new BaseLabel(text ?? this.Label , UIStyle.Default);
        }
    }
}
