using Xamarin.Forms;

namespace Belroza.Mobile.UI
{
    /// <summary>
    /// Base of the app's menu-and-detail screens.
    /// </summary>
    public class BaseMasterDetailPage : MasterDetailPage
    {
    }
}
