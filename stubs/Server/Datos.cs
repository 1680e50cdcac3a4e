// Reads the form field "datos": JSON-like text with unquoted keys, values in single or double
// quotes or bare, null or empty meaning no value, numbers that may carry a decimal comma, and
// days as yyyyMMdd.
using System.Globalization;

namespace Belroza.Stubs.Server;

public class Datos
{
    readonly Dictionary<string, string> values = new(StringComparer.OrdinalIgnoreCase);

    public Datos(string text)
    {
        text = (text ?? "").Trim().TrimStart('{').TrimEnd('}');
        string key = null;
        foreach (var piece in text.Split(','))
        {
            var colon = piece.IndexOf(':');
            if (colon < 0 && key != null)
            {
                values[key] += "," + piece.Trim();
                continue;
            }
            if (colon < 0) continue;
            key = Unquote(piece.Substring(0, colon));
            values[key] = piece.Substring(colon + 1).Trim();
        }
        foreach (var k in values.Keys.ToList())
        {
            var value = Unquote(values[k]);
            values[k] = value == "null" ? "" : value;
        }
    }

    static string Unquote(string value) => value.Trim().Trim('"', '\'').Trim();

    public string Text(string key) => values.TryGetValue(key, out var value) && value != "" ? value : null;

    public decimal? Number(string key)
    {
        var text = Text(key);
        if (text == null) return null;
        if (text.Contains(',')) text = text.Replace(".", "").Replace(',', '.');
        return decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var number) ? number : null;
    }

    public DateTime? Day(string key) =>
        DateTime.TryParseExact(Text(key), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var day) ? day : null;

    public bool Flag(string key) => string.Equals(Text(key), "true", StringComparison.OrdinalIgnoreCase);
}
