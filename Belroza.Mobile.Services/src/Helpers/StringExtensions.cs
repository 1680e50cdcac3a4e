namespace Belroza.Mobile.Services.Helpers
{
    public static class StringExtensions
    {
        /// <summary>
        /// Lower-cases the first letter: "LoginPage" gives "loginPage", the section a page reads its texts from.
        /// </summary>
        public static string ToCamelCase(this string value)
        {
            if (string.IsNullOrEmpty(value)) return value;
            return char.ToLowerInvariant(value[0]) + value.Substring(1);
        }
    }
}
