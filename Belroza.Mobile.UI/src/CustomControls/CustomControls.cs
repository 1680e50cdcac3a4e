using Xamarin.Forms;

namespace Belroza.Mobile.UI.CustomControls
{
    /// <summary>
    /// An entry drawn in the page's font colour (a hex string of the settings).
    /// </summary>
    public class CustomEntry : Entry
    {
        public CustomEntry(string fontColor)
        {
            TextColor = Color.FromHex(fontColor);
            PlaceholderColor = Color.FromHex(fontColor);
        }
    }

    public class CustomEditor : Editor
    {
    }
}
