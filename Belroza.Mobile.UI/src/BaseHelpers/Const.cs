namespace Belroza.Mobile.UI.BaseHelpers
{
    public static class Const
    {
        /// <summary>
        /// Company key of the settings document; with Version it names the document.
        /// </summary>
        public const string Company = "Belroza";
        public const string Version = "1.0";
        /// <summary>
        /// Key under which the device keeps its push registration token.
        /// </summary>
        public const string RegistrationToken = "RegistrationToken";
        /// <summary>
        /// Where the settings documents are read from: a Firestore collection, or a server that
        /// serves the same path.
        /// </summary>
        public static string SettingsUrl = "https://firestore.googleapis.com/v1/projects/YOUR_PROJECT_ID/databases/(default)/documents/Routes/";
    }
}
