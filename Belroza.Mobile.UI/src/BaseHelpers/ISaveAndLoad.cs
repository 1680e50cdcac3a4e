/*
 * Contract for platform storage of named text files and of one set of credentials, which are read
 * back through properties.
 */
namespace Belroza.Mobile.UI.BaseHelpers
{
    public interface ISaveAndLoad
    {
        void SaveText(string filename, string text);
        void SaveCredentials(string userName, string password, string idNumber);
        void DeleteCredentials();
        string LoadText(string filename);
        string UserName { get; }
        string Password { get; }
        string IdNumber { get; }
    }
}
