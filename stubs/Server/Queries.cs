// The account queries, computed from the account's holdings, movements and orders and the quotes.
namespace Belroza.Stubs.Server;

public static class Queries
{
    static readonly Dictionary<string, int> AssetTypes = new() { ["Acciones"] = 1, ["Bonos"] = 2, ["Opciones"] = 3 };
    static string Symbol(string currency) => currency == "USD" ? "U$S" : "$";
    static string Date(DateTime date) => date.ToString("dd/MM/yyyy");

    static decimal InPesos(Store store, decimal amount, string currency) => currency == "USD" ? amount * store.Dollar.Buy : amount;
    static decimal InPesos(Store store, Holding h, decimal price) => InPesos(store, h.Quantity * price * store.Multiplier(h.Ticker), h.Currency);

    /// <summary>
    /// Balance and holdings valued at the last prices: totals by asset type and currency and each
    /// holding, all amounts in pesos.
    /// </summary>
    public static object Brief(Store store, Account account)
    {
        var details = account.Holdings
            .GroupBy(h => h.AssetType)
            .Select(g => new { IMPO = (decimal?)g.Sum(h => InPesos(store, h, store.Quote(h.Ticker).Last)), DETA = g.Key, MONE = "$", TIPO = AssetTypes.GetValueOrDefault(g.Key, 4) })
            .ToList();
        details.Add(new { IMPO = (decimal?)account.Cash("ARS"), DETA = "Saldo en Pesos", MONE = "$", TIPO = 10 });
        details.Add(new { IMPO = (decimal?)account.Cash("USD"), DETA = "Saldo en Dólares", MONE = "U$S", TIPO = 11 });
        var total = details.Sum(d => d.MONE == "U$S" ? InPesos(store, d.IMPO ?? 0, "USD") : d.IMPO ?? 0);
        return new
        {
            Success = true,
            result = new
            {
                Totales = new { TotalPosicion = total, Detalle = details },
                Activos = account.Holdings.Select((h, i) => new
                {
                    MONE = Symbol(h.Currency), ESPE = (int?)(i + 1), CANT = (decimal?)h.Quantity, IMPO = (decimal?)InPesos(store, h, store.Quote(h.Ticker).Last),
                    PCIO = store.Quote(h.Ticker).Last, TICK = h.Ticker, TESP = 1, TIPOACTIVO = h.AssetType, NERE = store.Quote(h.Ticker).Name,
                    DIVI = store.Multiplier(h.Ticker),
                    Detalle = new[] { new { DETA = "Precio de compra", CANT = (decimal?)h.Quantity, IMPO = (decimal?)InPesos(store, h, h.BuyPrice), PCIO = h.BuyPrice } }
                })
            }
        };
    }

    /// <summary>
    /// Movements of one currency in the range, each with the balance after it, and the brief:
    /// opening balance, credits, debits and closing balance.
    /// </summary>
    public static object Statement(Account account, string currency, DateTime from, DateTime to)
    {
        var opening = account.Cash(currency, from.AddDays(-1));
        var balance = opening;
        var items = account.Movements.Where(m => m.Currency == currency && m.Date >= from && m.Date <= to).OrderBy(m => m.Date).ThenBy(m => m.Number)
            .Select(m => new
            {
                Movimientos = (object)null, MONE = Symbol(currency), ESPE = m.Ticker, CANT = m.Quantity, IMPO = (decimal?)m.Amount, DETA = m.Detail,
                PCIO = m.Price, NUME = m.Number, CPTE = m.Amount >= 0 ? "CREDITO" : "DEBITO", ACUM = balance += m.Amount,
                FEC1 = Date(m.Date.AddDays(m.Ticker == null ? 0 : 1)), FEC2 = Date(m.Date)
            }).ToList();
        var brief = new[]
        {
            new { Name = "Saldo al " + Date(from), Amount = opening },
            new { Name = "Créditos", Amount = items.Where(i => i.IMPO >= 0).Sum(i => i.IMPO ?? 0) },
            new { Name = "Débitos", Amount = items.Where(i => i.IMPO < 0).Sum(i => i.IMPO ?? 0) },
            new { Name = "Saldo al " + Date(to), Amount = balance }
        };
        object movements = currency == "ARS" ? items : new[] { new { MONE = "DOLARES", Movimientos = items } };
        return new { Success = true, result = new { Movimientos = movements, Resumen = brief } };
    }

    /// <summary>
    /// The account's orders grouped by ticker: bought and sold quantity and amount.
    /// </summary>
    public static object OrderStatus(Account account) => new
    {
        Success = true,
        result = account.Orders.GroupBy(o => o.Ticker).Select(g => new
        {
            ESPE = g.Key,
            TOT1 = g.Where(o => o.Buy && o.Status != "A").Sum(o => o.Quantity),
            TOT2 = g.Where(o => o.Buy && o.Status != "A").Sum(o => o.Amount),
            TOT3 = g.Where(o => !o.Buy && o.Status != "A").Sum(o => o.Quantity),
            TOT4 = g.Where(o => !o.Buy && o.Status != "A").Sum(o => o.Amount),
            ORDE = g.Select(o => new
            {
                CPTE = o.Buy ? "COMPRA" : "VENTA", IMPO = o.Amount, DETA = $"{(o.Buy ? "Compra" : "Venta")} {o.Ticker}", ESTA = o.Status,
                CANT = (decimal?)o.Quantity, PCIO = o.Price, NUME = o.Number, HORA = o.Placed.ToString("HH:mm"), FALT = Date(o.Placed),
                FVTO = Date(o.Due), PLAZ = (int?)o.Term, CESP = (int?)o.Number, SALD = (decimal?)o.Quantity, APLI = new object[0]
            })
        })
    };

    /// <summary>
    /// Today's result of each holding against the previous close, and their total in pesos.
    /// </summary>
    public static object DailyResult(Store store, Account account)
    {
        var items = account.Holdings.Select(h =>
        {
            var q = store.Quote(h.Ticker);
            return new { Symbol = h.Ticker, Quantity = (decimal?)h.Quantity, Price = q.Last, ClosePrice = q.Close, Variation = q.Variation, VariationAmount = (q.Last - q.Close) * h.Quantity * q.Multiplier, h.Currency };
        }).ToList();
        return new { Success = true, result = new { Items = items, TotalResult = items.Sum(i => InPesos(store, i.VariationAmount, i.Currency)) } };
    }

    /// <summary>
    /// The range's analysis in pesos: value at the start (holdings at purchase price and cash),
    /// money in, money out, value at the end (holdings at the last price and cash) and the result;
    /// each line's rows add up to it.
    /// </summary>
    public static object InvestmentAnalysis(Store store, Account account, DateTime from, DateTime to)
    {
        object Line(string name, decimal amount, DateTime date, IEnumerable<object> details) =>
            new { IMPO = (decimal?)amount, DETA = name, FEC1 = date.ToString("dd/MM/yy"), Detalle = details.ToList() };
        decimal Cash(DateTime until) => account.Cash("ARS", until) + InPesos(store, account.Cash("USD", until), "USD");
        var flows = account.Movements.Where(m => m.Ticker == null && m.Date >= from && m.Date <= to).ToList();
        object Flow(Movement m) => new { IMPO = (decimal?)InPesos(store, m.Amount, m.Currency), ESPE = m.Ticker, CANT = m.Quantity, PCIO = m.Price, DETA = m.Detail, FEC1 = m.Date.ToString("dd/MM/yy"), CPTE = Symbol(m.Currency), NUME = m.Number };
        object Position(Holding h, decimal price) => new { IMPO = (decimal?)InPesos(store, h, price), ESPE = h.Ticker, CANT = (decimal?)h.Quantity, PCIO = (decimal?)price, DETA = store.Quote(h.Ticker).Name, FEC1 = "", CPTE = Symbol(h.Currency), NUME = 0 };
        object Available(DateTime until) => new { IMPO = (decimal?)Cash(until), DETA = "Disponible", FEC1 = until.ToString("dd/MM/yy"), CPTE = "Disponible", NUME = 0 };
        var heldBefore = account.Holdings.Where(h => !account.Movements.Any(m => m.Ticker == h.Ticker && m.Quantity != null && m.Date >= from)).ToList();
        var start = Cash(from.AddDays(-1)) + heldBefore.Sum(h => InPesos(store, h, h.BuyPrice));
        var income = flows.Where(m => m.Amount > 0).ToList();
        var outgo = flows.Where(m => m.Amount < 0).ToList();
        var end = Cash(to) + account.Holdings.Sum(h => InPesos(store, h, store.Quote(h.Ticker).Last));
        var incomeTotal = income.Sum(m => InPesos(store, m.Amount, m.Currency));
        var outgoTotal = outgo.Sum(m => InPesos(store, m.Amount, m.Currency));
        return new
        {
            Success = true,
            result = new
            {
                Resultado = new[]
                {
                    Line("Valor inicial", start, from, heldBefore.Select(h => Position(h, h.BuyPrice)).Append(Available(from.AddDays(-1)))),
                    Line("Ingresos", incomeTotal, from, income.Select(Flow)),
                    Line("Egresos", outgoTotal, from, outgo.Select(Flow)),
                    Line("Valor final", end, to, account.Holdings.Select(h => Position(h, store.Quote(h.Ticker).Last)).Append(Available(to))),
                    Line("Resultado", end - start - incomeTotal - outgoTotal, to, new object[0])
                }
            }
        };
    }
}
