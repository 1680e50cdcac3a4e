/*
 * Contract for a platform-specific service that shuts the app down.
 */
namespace Belroza.Mobile.UI.BaseHelpers
{
    public interface ICloseApp
    {
        void ShutDown();
    }
}
