/*
 * Kinds of back-end request; Get is the only kind defined here.
 */
namespace Belroza.Mobile.Services.Connectivity
{
    public enum RequestType
    {
        Get
    }
}
