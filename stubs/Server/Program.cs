// Stand-in for the brokerage's back end: every call the app makes, answered from the state of
// data.json kept in memory. Usage: dotnet run --project stubs/Server -- [port]   (default 5080)
using System.Globalization;
using System.Text.Json;
using Belroza.Stubs.Server;
using Microsoft.AspNetCore.SignalR;

var port = args.Length > 0 ? int.Parse(args[0]) : 5080;
var builder = WebApplication.CreateBuilder();
builder.Logging.SetMinimumLevel(LogLevel.Warning);
builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
var store = Store.Load(Path.Combine(AppContext.BaseDirectory, "data.json"));
builder.Services.AddSingleton(store);
builder.Services.AddSignalR();
var app = builder.Build();
var hub = app.Services.GetRequiredService<IHubContext<PriceHub>>();
var json = new JsonSerializerOptions { PropertyNamingPolicy = null };
var es = CultureInfo.GetCultureInfo("es-AR");
const string SettingsOrigin = "http://127.0.0.1:5080";

IResult Reply(object value) => Results.Json(value, json);
IResult Error(string text) => Reply(new { Success = false, result = (object)null, Error = new { Descripcion = text } });
IResult Answer(bool accepted, string message) => Reply(new { Success = accepted, result = new { Accepted = accepted, AcceptMessage = accepted ? message : null, ErrorMessage = accepted ? null : message } });
string Date(DateTime date) => date.ToString("dd/MM/yyyy");

// The user of the request: the session its Token was given, or the demo user when it is empty.
User SessionUser(HttpContext context)
{
    var token = context.Request.Headers["Token"].ToString();
    if (token == "") return store.Users.FirstOrDefault(u => u.Demo);
    lock (store.Lock) return store.Sessions.GetValueOrDefault(token);
}

// Runs a call of a logged-in user on one of the accounts: 401 for a session the server did
// not give; an error for an account that is not the user's.
RequestDelegate ForUser(Func<User, IFormCollection, HttpContext, IResult> handle) => async context =>
{
    var user = SessionUser(context);
    IResult result;
    if (user == null) result = Results.StatusCode(401);
    else
    {
        var form = context.Request.HasFormContentType ? await context.Request.ReadFormAsync() : new FormCollection(null);
        lock (store.Lock) result = handle(user, form, context);
    }
    await result.ExecuteAsync(context);
};

Account AccountOf(User user, string number) =>
    int.TryParse(number, out var n) && user.Accounts.Contains(n) ? store.Account(n) : null;

// Settings: the app's settings.json as a Firestore REST document, its urls pointed at this server.
app.MapGet("/v1/projects/{project}/databases/{database}/documents/Routes/{id}", (HttpContext context, string id) =>
{
    var origin = $"{context.Request.Scheme}://{context.Request.Host}";
    var settings = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "settings.json")).Replace(SettingsOrigin, origin);
    // The route's project and database are ignored: the name always carries one fixed project and
    // the default database, and any id gets the same settings document, whereas Firestore answers
    // with the name that was asked for and gives 404 for a document that does not exist; the reply
    // also lacks the createTime and updateTime that Firestore's REST API sets on every document it
    // returns.
    return Reply(new { name = $"projects/belroza/databases/(default)/documents/Routes/{id}", fields = new { S = new { stringValue = settings } } });
});

app.MapPost("/api/login", async context =>
{
    var form = await context.Request.ReadFormAsync();
    string user = form["usuario"], pass = form["pass"], id = form["id"];
    IResult result;
    lock (store.Lock)
    {
        var found = store.Users.FirstOrDefault(u => !u.Demo && u.User_ == user);
        if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(pass)) result = Error("Usuario y/o contraseña incorrecto.");
        else if (found == null) result = Error("El usuario no existe.");
        else if (found.Password != pass) result = Error("La contraseña ingresada es incorrecta.");
        else if (!string.IsNullOrEmpty(id) && id != found.Dni) result = Error("El DNI no corresponde al usuario.");
        else
        {
            var token = Guid.NewGuid().ToString("N");
            store.Sessions[token] = found;
            result = Reply(new
            {
                Success = true,
                result = new
                {
                    Token = token, Dni = found.Dni, Opera = found.Opera, Error = (string)null,
                    Asociados = found.Accounts.Select(n => new { Denominacion = store.Account(n).Name, NroComitente = n, CI = true, Opera = found.Opera })
                }
            });
        }
    }
    await result.ExecuteAsync(context);
});

app.MapPost("/api/consultas", ForUser((user, form, context) =>
{
    var account = AccountOf(user, form["comi"]);
    if (account == null) return Error("La cuenta comitente no pertenece al usuario.");
    var parameters = form["param"].ToArray();
    DateTime Param(int index, DateTime fallback) =>
        parameters.Length > index && DateTime.TryParseExact(parameters[index], "dd/MM/yyyy", es, DateTimeStyles.None, out var date) ? date : fallback;
    var from = Param(1, new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-1));
    var to = Param(2, DateTime.Today);
    return form["proce"].ToString() switch
    {
        "SaldoTenenciaValorizada" => Reply(Queries.Brief(store, account)),
        "CuentaCorrientePesos" => Reply(Queries.Statement(account, "ARS", from, to)),
        "CuentaCorrienteDolares" => Reply(Queries.Statement(account, "USD", from, to)),
        "EstadoOrdenes" => Reply(Queries.OrderStatus(account)),
        "DailyResult" => Reply(Queries.DailyResult(store, account)),
        // The multiplier turns price times quantity into pesos, as the other results are.
        "TenenciaPrecioCompra" => Reply(new { Success = true, result = account.Holdings.Select(h => new { h.Ticker, h.Quantity, h.BuyPrice, Price = store.Quote(h.Ticker).Last, Multiplier = store.Multiplier(h.Ticker) * (h.Currency == "USD" ? store.Dollar.Buy : 1), Type = 1 }) }),
        "AnalisisInversionGlobal" => Reply(Queries.InvestmentAnalysis(store, account, Param(1, new DateTime(DateTime.Today.Year, 1, 1)), to)),
        "StopLossQuery" => Reply(new { Success = true, result = account.Alerts.Select(a => new { a.Ticker, EndPrice = a.Down ?? 0, StartPrice = a.Up ?? 0, EndDate = Date(a.Due ?? a.Created.AddMonths(1)) }) }),
        var other => Error($"La consulta {other} no existe.")
    };
}));

// Orders: verify (prices it), send (stores it) or cancel.
app.MapPost("/api/orden", ForUser((user, form, context) =>
{
    var datos = new Datos(form["datos"]);
    var account = AccountOf(user, datos.Text("Comitente"));
    if (account == null) return Error("La cuenta comitente no pertenece al usuario.");
    if (datos.Flag("Anula"))
    {
        var cancelled = account.Orders.FirstOrDefault(o => o.Number == (int)(datos.Number("NroOrden") ?? 0));
        if (cancelled == null) return Answer(false, "La orden no existe.");
        if (cancelled.Status != "R" && cancelled.Status != "Pa") return Answer(false, "La orden ya no puede anularse.");
        cancelled.Status = "A";
        return Answer(true, $"Orden Nro. {cancelled.Number} anulada.");
    }
    var verified = datos.Flag("Verified");
    string Rejected(string reason) => verified ? "ORDEN RECHAZADA\n" + reason : reason;
    var quote = store.Quote(datos.Text("Ticker"));
    if (quote == null) return Answer(false, Rejected($"La especie {datos.Text("Ticker")} no existe."));
    var price = datos.Number("Precio") is decimal p && p > 0 ? p : quote.Last;
    var quantity = datos.Number("Cantidad") ?? 0;
    var amount = datos.Number("Importe") ?? 0;
    if (quantity <= 0 && amount > 0) quantity = Math.Floor(amount / (price * quote.Multiplier));
    if (quantity <= 0) return Answer(false, Rejected("La cantidad debe ser mayor a cero."));
    amount = quantity * price * quote.Multiplier;
    var buy = datos.Flag("EsCompra");
    var held = account.Holdings.FirstOrDefault(h => h.Ticker == quote.Ticker)?.Quantity ?? 0;
    if (!buy && quantity > held) return Answer(false, Rejected($"No tiene tenencia suficiente de {quote.Ticker} ({held:0}).")); 
    if (buy && amount > account.Cash("ARS")) return Answer(false, Rejected("Saldo insuficiente para la compra."));
    if (!verified)
        return Reply(new { Success = true, result = new { Accepted = false, AcceptMessage = "Orden verificada.", ErrorMessage = (string)null, Orden = new { Importe = amount, Cantidad = quantity } } });
    var order = new Order
    {
        Number = store.NextNumber(), Ticker = quote.Ticker, Buy = buy, Quantity = quantity, Price = price, Amount = amount,
        Term = (int)(datos.Number("Plazo") ?? 1),
        Due = datos.Day("FeVto") ?? DateTime.Today
    };
    account.Orders.Add(order);
    return Answer(true, $"ORDEN ACEPTADA Nro. {order.Number}: {(buy ? "COMPRA" : "VENTA")} {quantity:0} {quote.Ticker} a $ {Store.Money(price)}");
}));

// Price alerts: create with an upper and/or lower price, or cancel.
app.MapPost("/api/alertas", ForUser((user, form, context) =>
{
    var datos = new Datos(form["datos"]);
    var account = AccountOf(user, datos.Text("comitente"));
    if (account == null) return Error("La cuenta comitente no pertenece al usuario.");
    var quote = store.Quote(datos.Text("ticker"));
    decimal? up = datos.Number("priceUp"), down = datos.Number("priceDown");
    if (datos.Flag("Anula"))
    {
        var removed = account.Alerts.RemoveAll(a => a.Ticker == quote?.Ticker && (a.Up ?? 0) == (up ?? 0) && (a.Down ?? 0) == (down ?? 0));
        return removed > 0 ? Answer(true, "Alerta eliminada.") : Answer(false, "La alerta no existe.");
    }
    if (quote == null) return Error($"La especie {datos.Text("ticker")} no existe.");
    if (up == null && down == null) return Error("Debe indicar un precio.");
    if (up != null && up <= quote.Last || down != null && down >= quote.Last) return Error($"Los precios deben quedar por encima y por debajo del último ({Store.Money(quote.Last)}).");
    account.Alerts.Add(new Alert { Ticker = quote.Ticker, Up = up, Down = down, Due = datos.Day("FeVto") });
    return Answer(true, "Alerta creada.");
}));

app.MapPost("/api/especies", ForUser((user, form, context) =>
{
    var text = form["ticker"].ToString().Trim();
    return Reply(new
    {
        Success = true,
        result = store.Quotes.Where(q => text != "" && (q.Ticker.Contains(text, StringComparison.OrdinalIgnoreCase) || q.Name.Contains(text, StringComparison.OrdinalIgnoreCase)))
            .Select(q => new { q.Ticker, Description = q.Name })
    });
}));

// Favourites: accion 1 lists, 2 adds, 3 removes.
app.MapPost("/api/favoritos", ForUser((user, form, context) =>
{
    var ticker = store.Quote(new Datos(form["datos"]).Text("Ticker"))?.Ticker;
    switch (form["accion"].ToString())
    {
        case "1": return Reply(new { Success = true, result = user.Favorites.Select(t => new { Ticker = t }) });
        case "2" when ticker != null: if (!user.Favorites.Contains(ticker)) user.Favorites.Add(ticker); return Reply(new { Success = true });
        case "3" when ticker != null: return Reply(new { Success = user.Favorites.Remove(ticker) });
        default: return Error("Acción inválida.");
    }
}));

app.MapPost("/api/cuentasBancarias", ForUser((user, form, context) =>
{
    var account = AccountOf(user, form["comitente"]);
    return account == null ? Error("La cuenta comitente no pertenece al usuario.") : Reply(new { Success = true, result = new { Banks = account.BankAccounts } });
}));

app.MapPost("/api/cuentasBancarias/alta", ForUser((user, form, context) =>
{
    var account = AccountOf(user, form["comitente"]);
    string cbu = form["Cbu"], cuit = form["cuitTitular"];
    if (account == null) return Error("La cuenta comitente no pertenece al usuario.");
    if (cbu?.Length != 22 || !cbu.All(char.IsDigit)) return Error("El CBU debe tener 22 dígitos.");
    if (cuit?.Length != 11 || !cuit.All(char.IsDigit)) return Error("El CUIT debe tener 11 dígitos.");
    if (string.IsNullOrWhiteSpace(form["nombreTitular"])) return Error("Debe indicar el titular.");
    var currency = form["moneda"] == "9000" ? "USD" : "ARS";
    if (account.BankAccounts.Any(b => b.CBU == cbu && b.Currency == currency)) return Error("La cuenta bancaria ya está registrada.");
    var banks = new Dictionary<string, string> { ["007"] = "Banco Galicia", ["011"] = "Banco Nación", ["017"] = "BBVA", ["072"] = "Banco Santander", ["285"] = "Banco Macro" };
    account.BankAccounts.Add(new BankAccount { Bank = banks.GetValueOrDefault(cbu.Substring(0, 3), "Banco " + cbu.Substring(0, 3)), CBU = cbu, Currency = currency });
    return Reply(new { Success = true });
}));

// Withdrawals to one of the account's bank accounts, within its cash.
app.MapPost("/api/retiros", ForUser((user, form, context) =>
{
    var account = AccountOf(user, form["comitente"]);
    if (account == null) return Error("La cuenta comitente no pertenece al usuario.");
    var currency = form["moneda"] == "9000" ? "USD" : "ARS";
    var amount = decimal.TryParse(form["importe"], NumberStyles.Float, CultureInfo.InvariantCulture, out var a) ? a : 0;
    var bank = account.BankAccounts.FirstOrDefault(b => b.CBU == form["cbu"] && b.Currency == currency);
    if (bank == null) return Answer(false, "La cuenta bancaria no está registrada en esa moneda.");
    if (amount <= 0) return Answer(false, "El monto debe ser mayor a cero.");
    if (amount > account.Cash(currency)) return Answer(false, $"Saldo insuficiente: dispone de {Store.Money(account.Cash(currency))}.");
    var movement = new Movement { Date = DateTime.Today, Currency = currency, Detail = $"Retiro a {bank.Bank} {bank.CBU}", Amount = -amount, Number = store.NextNumber() };
    account.Movements.Add(movement);
    return Answer(true, $"Retiro Nro. {movement.Number} de {(currency == "USD" ? "U$S" : "$")} {Store.Money(amount)} a {bank.Bank} registrado.");
}));

app.MapPost("/api/dolar/cotizacion", ForUser((user, form, context) =>
    Reply(new { Success = true, result = new { BuyPrice = store.Dollar.Buy, SellPrice = store.Dollar.Sell } })));

// Dollar purchases (Operacion 2, at the sell quote) and sales (1, at the buy quote).
app.MapPost("/api/dolar/orden", ForUser((user, form, context) =>
{
    var datos = new Datos(form["datos"]);
    var account = AccountOf(user, datos.Text("Comitente"));
    if (account == null) return Error("La cuenta comitente no pertenece al usuario.");
    var buy = datos.Number("Operacion") == 2;
    var quote = buy ? store.Dollar.Sell : store.Dollar.Buy;
    var dollars = Math.Round(datos.Number("ImporteDolares") ?? 0, 2);
    var pesos = Math.Round(dollars * quote, 2);
    string problem = dollars <= 0 ? "El importe debe ser mayor a cero."
        : buy && pesos > account.Cash("ARS") ? "Saldo en pesos insuficiente."
        : !buy && dollars > account.Cash("USD") ? "Saldo en dólares insuficiente." : null;
    if (!datos.Flag("Verified"))
        return Reply(new { Success = true, result = new { ErrorMessage = problem, AcceptMessage = problem == null ? "Operación verificada." : null, Orden = new { ImportePesos = pesos, ImporteDolares = dollars, Cotizacion = quote } } });
    if (problem != null) return Answer(false, "ORDEN RECHAZADA\n" + problem);
    var number = store.NextNumber();
    account.Movements.Add(new Movement { Date = DateTime.Today, Currency = "ARS", Detail = (buy ? "Compra" : "Venta") + " de dólares", Amount = buy ? -pesos : pesos, Number = number });
    account.Movements.Add(new Movement { Date = DateTime.Today, Currency = "USD", Detail = (buy ? "Compra" : "Venta") + " de dólares", Amount = buy ? dollars : -dollars, Number = number });
    return Answer(true, $"ORDEN ACEPTADA Nro. {number}: {(buy ? "COMPRA" : "VENTA")} U$S {Store.Money(dollars)} a $ {Store.Money(quote)}");
}));

app.MapPost("/api/recuperarClave", async context =>
{
    var form = await context.Request.ReadFormAsync();
    var found = store.Users.FirstOrDefault(u => !u.Demo && u.Dni == form["dni"] && string.Equals(u.Email, form["email"], StringComparison.OrdinalIgnoreCase));
    await (found == null ? Error("Los datos ingresados no corresponden a un usuario.") : Reply(new { Success = true, result = $"Se envió un correo a {found.Email}" })).ExecuteAsync(context);
});

app.MapPost("/api/cambiarClave", ForUser((user, form, context) =>
{
    if (user.Demo) return Error("La cuenta demo no puede cambiar su contraseña.");
    if (user.Password != form["po"]) return Error("La contraseña actual es incorrecta.");
    if (string.IsNullOrEmpty(form["pn"])) return Error("Debe ingresar la nueva contraseña.");
    user.Password = form["pn"];
    return Reply(new { Success = true });
}));

app.MapPost("/api/contactos", ForUser((user, form, context) => Reply(new { Success = true, Result = new { Contactos = user.Contacts } })));

// Messages from the login page's contact form, by POST (form fields) or GET (one JSON text).
app.MapMethods("/api/contacto", new[] { "GET", "POST" }, async context =>
{
    var message = context.Request.HasFormContentType
        ? (await context.Request.ReadFormAsync()).ToDictionary(f => f.Key, f => f.Value.ToString())
        : new Dictionary<string, string> { ["query"] = context.Request.QueryString.Value };
    lock (store.Lock) store.Messages.Add(message);
    await Reply(new { Success = true }).ExecuteAsync(context);
});
app.MapGet("/api/contacto/proveedor", () => Reply(Guid.NewGuid().ToString("N")));
app.MapGet("/api/contacto/mensajes", () => { lock (store.Lock) return Reply(store.Messages.ToList()); });

app.MapGet("/chart", (string dni, string ticker, string token) =>
{
    User user;
    lock (store.Lock) user = store.Sessions.GetValueOrDefault(token ?? "");
    var quote = store.Quote(ticker);
    if (user == null && token != "" || quote == null) return Results.StatusCode(401);
    return Results.Content($"<html><body><h1>{quote.Ticker}</h1><p>{quote.Name}</p><p>Último: {Store.Money(quote.Last)} ({Store.Money(quote.Variation)} %)</p></body></html>", "text/html");
});

// For testers: moves a quote (form: ticker, last) and pushes it to the groups that follow it.
app.MapPost("/admin/cotizacion", async context =>
{
    var form = await context.Request.ReadFormAsync();
    var quote = store.Quote(form["ticker"]);
    if (quote == null || !decimal.TryParse(form["last"], NumberStyles.Float, CultureInfo.InvariantCulture, out var last))
    {
        await Results.BadRequest("ticker o last inválido").ExecuteAsync(context);
        return;
    }
    lock (store.Lock)
    {
        quote.Last = last;
        quote.Max = Math.Max(quote.Max, last);
        quote.Min = Math.Min(quote.Min, last);
        quote.Trades++;
        quote.Updated = DateTime.Now;
    }
    await PriceHub.Broadcast(hub, store, quote);
    await Reply(PriceHub.Message(quote)).ExecuteAsync(context);
});

app.MapHub<PriceHub>("/pricesHub");
Console.WriteLine($"Belroza stand-in server on http://127.0.0.1:{port}");
app.Run();
