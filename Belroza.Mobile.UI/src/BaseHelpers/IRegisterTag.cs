/*
 * Contract for registering a single string tag with a platform implementation.
 */
namespace Belroza.Mobile.UI.BaseHelpers
{
    public interface IRegisterTag
    {
        void SetTag(string tag);
    }
}
