using Belroza.Mobile.Services.Settings;

namespace Belroza.Mobile.Services.Messages
{
    public static class TermsHelper
    {
        /// <summary>
        /// The name of a settlement term code: code n is entry n - 1 of availableOperationTerms,
        /// as orders send it (Plazo = TermIndex + 1). An unknown code gives an empty string.
        /// </summary>
        public static string GetTerm(int term)
        {
            var terms = SysVar.GetClientList("availableOperationTerms");
            return term >= 1 && term <= terms.Count ? terms[term - 1] : string.Empty;
        }
    }
}
