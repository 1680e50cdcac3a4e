// The price hub: a client joins "TICKER*term" or "PANEL*term" groups, gets the current quote of
// each of their tickers ("sendStartStock"), and every later change of a quote ("sendStock").
using System.Collections.Concurrent;
using System.Globalization;
using Microsoft.AspNetCore.SignalR;

namespace Belroza.Stubs.Server;

public class PriceHub : Hub
{
    public static readonly ConcurrentDictionary<string, bool> KnownGroups = new(StringComparer.OrdinalIgnoreCase);
    readonly Store store;

    public PriceHub(Store store) => this.store = store;

    public async Task JoinGroup(string group)
    {
        if (string.IsNullOrEmpty(group)) return;
        KnownGroups[group] = true;
        await Groups.AddToGroupAsync(Context.ConnectionId, group);
        foreach (var ticker in store.TickersOf(group))
            await Clients.Caller.SendAsync("sendStartStock", Message(store.Quote(ticker)));
    }

    public Task QuitGroup(string group) =>
        string.IsNullOrEmpty(group) ? Task.CompletedTask : Groups.RemoveFromGroupAsync(Context.ConnectionId, group);

    /// <summary>
    /// Sends a changed quote to every group that follows its ticker.
    /// </summary>
    public static async Task Broadcast(IHubContext<PriceHub> hub, Store store, Quote quote)
    {
        foreach (var group in KnownGroups.Keys.Where(g => store.TickersOf(g).Contains(quote.Ticker)))
            await hub.Clients.Group(group).SendAsync("sendStock", Message(quote));
    }

    static string N(decimal value) => value.ToString(CultureInfo.InvariantCulture);

    /// <summary>
    /// A quote as the app reads it: numbers as invariant strings and five levels of depth a
    /// side, one tick apart from the last price.
    /// </summary>
    public static object Message(Quote q)
    {
        var tick = Math.Max(0.01m, Math.Round(q.Last * 0.001m, 2));
        var buy = Enumerable.Range(1, 5).Select(i => new { Pos = i, BuyQuantity = N(100 * i), BuyPrice = N(q.Last - tick * i) }).ToList();
        var sell = Enumerable.Range(1, 5).Select(i => new { Pos = i, SellQuantity = N(90 * i), SellPrice = N(q.Last + tick * i) }).ToList();
        return new
        {
            Name = q.Ticker,
            LastPrice = N(q.Last),
            VariationRate = N(q.Variation),
            BuyPrice = buy[0].BuyPrice,
            SellPrice = sell[0].SellPrice,
            BuyQuantity = buy[0].BuyQuantity,
            SellQuantity = sell[0].SellQuantity,
            MinPrice = N(q.Min),
            MaxPrice = N(q.Max),
            StartPrice = N(q.Open),
            ClosePrice = N(q.Close),
            TotalAmountTraded = N(q.Amount),
            Trades = N(q.Trades),
            Hour = q.Updated.ToString("HH:mm:ss"),
            StockDepthBox = new { PriceDepthBox = new { BuySide = buy, SellSide = sell } }
        };
    }
}
