// Stand-in for a Lannezo card terminal (HTTP, JSON nexo-style messages, Basic auth): every request is
// POSTed to the root path as {"SaleToPOIRequest": {...}}. Answers a payment (sale, or refund when
// PaymentData.PaymentType is "Refund") for the requested amount with a new terminal transaction ID, a
// reversal (cancel) of an earlier transaction by that ID, and a reconciliation with the totals so far.
// When a user name and password are set, requests without them get 401.
using System.Collections.Concurrent;
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

namespace TerminalStandIns;

public sealed class LannezoTerminal
{
    private record Transaction(string Type, decimal Amount, string Currency) { public bool Reversed { get; set; } }

    private readonly HttpListener _listener = new();
    private readonly ConcurrentDictionary<string, Transaction> _transactions = new();
    private readonly string? _authorization;
    private Task? _loop;

    public LannezoTerminal(int port, string? user = null, string? password = null)
    {
        Port = port;
        _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        if (!string.IsNullOrEmpty(user) && !string.IsNullOrEmpty(password))
            _authorization = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes($"{user}:{password}"));
    }

    public int Port { get; }

    public Task StartAsync()
    {
        _listener.Start();
        _loop = Loop();
        return Task.CompletedTask;
    }

    public void Stop()
    {
        _listener.Stop();
        try { _loop?.Wait(2000); } catch (AggregateException) { }
    }

    private async Task Loop()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await _listener.GetContextAsync(); }
            catch (Exception) { return; }
            try { await Serve(context); }
            catch (Exception ex) { Console.WriteLine($"Lannezo: {ex.Message}"); context.Response.StatusCode = 400; context.Response.Close(); }
        }
    }

    private async Task Serve(HttpListenerContext context)
    {
        var response = context.Response;
        if (_authorization != null && context.Request.Headers["Authorization"] != _authorization)
        {
            response.StatusCode = 401;
            response.Close();
            return;
        }
        var body = await new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEndAsync();
        Console.WriteLine($"Lannezo <- {body}");
        var request = JsonNode.Parse(body)!["SaleToPOIRequest"]!;
        var header = request["MessageHeader"]!.DeepClone();
        header["MessageType"] = "Response";
        var answer = new JsonObject { ["MessageHeader"] = header };
        switch ((string?)header["MessageCategory"])
        {
            case "Payment": answer["PaymentResponse"] = Payment(request["PaymentRequest"]!); break;
            case "Reversal": answer["ReversalResponse"] = Reversal(request["ReversalRequest"]!); break;
            case "Reconciliation": answer["ReconciliationResponse"] = Reconciliation(request["ReconciliationRequest"]); break;
            default: response.StatusCode = 400; response.Close(); return;
        }
        var json = new JsonObject { ["SaleToPOIResponse"] = answer }.ToJsonString();
        Console.WriteLine($"Lannezo -> {json}");
        var bytes = Encoding.UTF8.GetBytes(json);
        response.ContentType = "application/json";
        await response.OutputStream.WriteAsync(bytes);
        response.Close();
    }

    private static JsonObject Result(string result, string error = "", string text = "") =>
        new() { ["Result"] = result, ["ErrorCondition"] = error, ["AdditionalResponse"] = text };

    private static JsonObject PoiData(string id) =>
        new() { ["POITransactionID"] = new JsonObject { ["TransactionID"] = id, ["TimeStamp"] = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ") } };

    private JsonObject Payment(JsonNode request)
    {
        var type = (string?)request["PaymentData"]?["PaymentType"] ?? "Normal";
        var amounts = request["PaymentTransaction"]!["AmountsReq"]!;
        var amount = (decimal)amounts["RequestedAmount"]!;
        var currency = (string?)amounts["Currency"] ?? "EUR";
        var id = Guid.NewGuid().ToString("N")[..16];
        _transactions[id] = new Transaction(type, amount, currency);
        var pan = "************" + Random.Shared.Next(1000, 10000);
        var authorization = Random.Shared.Next(100000, 1000000).ToString();
        var now = DateTime.Now;
        var lines = new JsonArray(
            new JsonObject { ["Text"] = type == "Refund" ? "VRACILO" : "PRODAJA" },
            new JsonObject { ["Text"] = $"{pan}" },
            new JsonObject { ["Text"] = $"ZNESEK {amount:0.00} {currency}" },
            new JsonObject { ["Text"] = $"AVT. KODA {authorization}" },
            new JsonObject { ["Text"] = $"{now:dd.MM.yyyy HH:mm:ss}" });
        // Every payment is approved at once here, with a random masked card number and
        // authorization code, whereas a real card terminal waits for the card to be presented and
        // can decline it.
        return new JsonObject
        {
            ["Response"] = Result("Success"),
            ["POIData"] = PoiData(id),
            ["SaleData"] = request["SaleData"]?.DeepClone(),
            ["PaymentResult"] = new JsonObject
            {
                ["PaymentType"] = type,
                ["AmountsResp"] = new JsonObject { ["AuthorizedAmount"] = amount, ["Currency"] = currency },
                ["PaymentInstrumentData"] = new JsonObject
                {
                    ["PaymentInstrumentType"] = "Card",
                    ["CardData"] = new JsonObject { ["EntryMode"] = "Tapped", ["MaskedPan"] = pan }
                },
                ["ProprietaryTags"] = new JsonObject
                {
                    ["Aid"] = "A0000000041010", ["ApplicationName"] = "MASTERCARD", ["AuthorizationCode"] = authorization,
                    ["Brand"] = "MASTERCARD", ["CardPresentationMethod"] = "Contactless", ["ReceiptDate"] = now.ToString("yyyy-MM-dd'T'HH:mm:ss.fffK", CultureInfo.InvariantCulture),
                    ["SequenceNumber"] = _transactions.Count.ToString("D6"), ["TerminalId"] = "STANDIN1",
                    ["SignatureRequired"] = false, ["PrintReceipt"] = false
                }
            },
            ["PaymentReceipt"] = new JsonArray(new JsonObject
            {
                ["DocumentQualifier"] = "CustomerReceipt",
                ["RequiredSignatureFlag"] = false,
                ["OutputContent"] = new JsonObject { ["OutputFormat"] = "Text", ["OutputText"] = lines }
            })
        };
    }

    private JsonObject Reversal(JsonNode request)
    {
        var original = (string?)request["OriginalPOITransaction"]?["POITransactionID"]?["TransactionID"] ?? "";
        if (!_transactions.TryGetValue(original, out var transaction))
            return new JsonObject { ["Response"] = Result("Failure", "NotFound", "Original transaction not found"), ["POIData"] = PoiData(original) };
        if (transaction.Reversed)
            return new JsonObject { ["Response"] = Result("Failure", "NotAllowed", "Transaction already reversed"), ["POIData"] = PoiData(original) };
        transaction.Reversed = true;
        return new JsonObject { ["Response"] = Result("Success"), ["POIData"] = PoiData(Guid.NewGuid().ToString("N")[..16]) };
    }

    private JsonObject Reconciliation(JsonNode? request)
    {
        var type = (string?)request?["ReconciliationType"] ?? "SaleReconciliation";
        var totals = new JsonArray();
        foreach (var group in _transactions.Values.Where(t => !t.Reversed).GroupBy(t => (t.Currency, t.Type)))
            totals.Add(new JsonObject
            {
                ["PaymentCurrency"] = group.Key.Currency,
                ["PaymentInstrumentType"] = "Card",
                ["PaymentTotals"] = new JsonArray(new JsonObject
                {
                    ["TransactionType"] = group.Key.Type == "Refund" ? "CreditTransaction" : "DebitTransaction",
                    ["TransactionAmount"] = group.Sum(t => t.Amount),
                    ["TransactionCount"] = group.Count()
                })
            });
        if (type == "AcquirerReconciliation") _transactions.Clear();
        return new JsonObject { ["Response"] = Result("Success"), ["ReconciliationType"] = type, ["POIReconciliationID"] = Random.Shared.Next(1, 1000), ["TransactionTotals"] = totals };
    }
}
