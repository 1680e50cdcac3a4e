namespace Belroza.Mobile.UI.Models.Auth
{
    /// <summary>
    /// The session's state: the stock account (comitente) every request is made for.
    /// </summary>
    public class AppModel
    {
        public int AccountNumber { get; set; }
    }
}
