/*
 * Extension method that maps short order status codes to Spanish display labels. Matching is exact
 * and case-sensitive.
 */
namespace Belroza.Mobile.UI.BaseHelpers.Converters
{
    public static class OrderStatusParser
    {
        public static string ConvertStatus(this string status)
        {
            switch (status)
            {
                case "P.O.":
                    return "Pendiente Operador";
                case "A":
                    return "Anulada";
                case "A.SW":
                    return "Anulada SW";
                case "P.A.":
                    return "Pendiente Anulacion";
                case "P.Au":
                    return "Pendiente Autorizacion";
                case "R":
                    return "Recibida";
                case "Ca":
                    return "Cargada";
                case "Cu":
                    return "Cumplida";
                case "Pa":
                    return "Parcial";
                // Any other code, null included, is returned unchanged, so an unlisted code such
                // as "X" still displays as its raw text.
                default:
                    return status;
            }
        }
    }
}
