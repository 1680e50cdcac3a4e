/*
 * Contract for subscribing to a named topic through a Firebase implementation.
 */
namespace Belroza.Mobile.UI.BaseHelpers
{
    public interface IFirebase
    {
        void SubscribeToTopic(string topic);
    }
}
