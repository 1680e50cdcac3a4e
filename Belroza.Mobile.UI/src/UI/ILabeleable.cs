/*
 * Contract for types that create a BaseLabel from given text, which defaults to null.
 */
namespace Belroza.Mobile.UI.UI
{
    public interface ILabeleable
    {
        BaseLabel CreateLabel(string text = null);
    }
}
