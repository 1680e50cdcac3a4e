// The stand-in back end's state: seeded from data.json, kept in memory, changed by the requests.
using System.Globalization;
using System.Text.Json;

namespace Belroza.Stubs.Server;

public class Quote
{
    public string Ticker { get; set; }
    public string Name { get; set; }
    public decimal Last { get; set; }
    public decimal Close { get; set; }
    public decimal Open { get; set; }
    public decimal Min { get; set; }
    public decimal Max { get; set; }
    public decimal Amount { get; set; }
    public decimal Trades { get; set; }
    public decimal Multiplier { get; set; } = 1;
    public DateTime Updated { get; set; } = DateTime.Now;
    public decimal Variation => Close == 0 ? 0 : Math.Round((Last / Close - 1) * 100, 2);
}

public class Holding
{
    public string Ticker { get; set; }
    public decimal Quantity { get; set; }
    public decimal BuyPrice { get; set; }
    public string AssetType { get; set; }
    public string Currency { get; set; } = "ARS";
}

public class Movement
{
    public DateTime Date { get; set; }
    public string Currency { get; set; }
    public string Detail { get; set; }
    public string Ticker { get; set; }
    public decimal? Quantity { get; set; }
    public decimal? Price { get; set; }
    public decimal Amount { get; set; }
    public int Number { get; set; }
}

public class BankAccount
{
    public string Bank { get; set; }
    public string CBU { get; set; }
    public string Currency { get; set; }
}

public class Order
{
    public int Number { get; set; }
    public string Ticker { get; set; }
    public bool Buy { get; set; }
    public decimal Quantity { get; set; }
    public decimal Price { get; set; }
    public decimal Amount { get; set; }
    public int Term { get; set; }
    public string Status { get; set; } = "R";
    public DateTime Placed { get; set; } = DateTime.Now;
    public DateTime Due { get; set; }
}

public class Alert
{
    public string Ticker { get; set; }
    public decimal? Up { get; set; }
    public decimal? Down { get; set; }
    public DateTime Created { get; set; } = DateTime.Now;
    public DateTime? Due { get; set; }
}

public class Account
{
    public int Number { get; set; }
    public string Name { get; set; }
    public List<Holding> Holdings { get; set; } = new();
    public List<Movement> Movements { get; set; } = new();
    public List<BankAccount> BankAccounts { get; set; } = new();
    public List<Order> Orders { get; set; } = new();
    public List<Alert> Alerts { get; set; } = new();

    public decimal Cash(string currency, DateTime? until = null) =>
        Movements.Where(m => m.Currency == currency && (until == null || m.Date <= until)).Sum(m => m.Amount);
}

public class User
{
    public string User_ { get; set; }
    public string Password { get; set; }
    public string Dni { get; set; }
    public string Email { get; set; }
    public string Name { get; set; }
    public bool Opera { get; set; }
    public bool Demo { get; set; }
    public List<int> Accounts { get; set; } = new();
    public List<string> Favorites { get; set; } = new();
    public List<JsonElement> Contacts { get; set; } = new();
}

public class DollarQuote
{
    public decimal Buy { get; set; }
    public decimal Sell { get; set; }
}

public class Store
{
    public DollarQuote Dollar { get; set; }
    public Dictionary<string, List<string>> Panels { get; set; }
    public List<Quote> Quotes { get; set; }
    public List<User> Users { get; set; }
    public List<Account> Accounts { get; set; }

    public readonly Dictionary<string, User> Sessions = new();
    public readonly List<Dictionary<string, string>> Messages = new();
    int lastNumber = 1000;
    public readonly object Lock = new();

    public static Store Load(string path)
    {
        var json = File.ReadAllText(path).Replace("\"user\":", "\"user_\":");
        var store = JsonSerializer.Deserialize<Store>(json, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        var number = 1;
        foreach (var account in store.Accounts)
            foreach (var movement in account.Movements.OrderBy(m => m.Date))
                movement.Number = number++;
        return store;
    }

    public int NextNumber() => ++lastNumber;
    public Quote Quote(string ticker) => Quotes.FirstOrDefault(q => string.Equals(q.Ticker, ticker?.Trim(), StringComparison.OrdinalIgnoreCase));
    public Account Account(int number) => Accounts.FirstOrDefault(a => a.Number == number);
    public decimal Multiplier(string ticker) => Quote(ticker)?.Multiplier ?? 1;

    /// <summary>
    /// Tickers a hub group ("TICKER*term" or "PANEL*term") follows.
    /// </summary>
    public IEnumerable<string> TickersOf(string group)
    {
        var name = group.Split('*')[0];
        var panel = Panels.FirstOrDefault(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase));
        return panel.Value ?? (Quote(name) != null ? new List<string> { Quote(name).Ticker } : new List<string>());
    }

    public static string Money(decimal value) => value.ToString("#,##0.00", CultureInfo.GetCultureInfo("es-AR"));
}
