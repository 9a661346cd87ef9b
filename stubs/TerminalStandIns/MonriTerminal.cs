// Stand-in for a Monri ePay card terminal (TCP, port 6666 by default): frames are STX, UTF-8 text,
// ETX, NL; fields are separated by '|'. Requests are "terminal|code|...", replies "code|terminal|...".
// Answers a sale (010/020), refund (011) and void (014) for the requested amount with a new invoice
// number, the confirm/reject (030) of a transaction, the state check (040) and the cancel (001) of the
// transaction in progress.
using System.Collections.Concurrent;
using System.Globalization;
using System.Net.Sockets;
using System.Text;

namespace TerminalStandIns;

public sealed class MonriTerminal : TcpTerminal
{
    private const byte STX = 0x02, ETX = 0x03, NL = 0x0A;
    private const int EcrAborted = 11, InvalidRequestType = 1004, TransactionAlreadyVoided = 1050, VoidNoTransactionFound = 1055;

    private record Transaction(int InvoiceNumber, int Amount, string Type) { public bool Voided { get; set; } }

    private readonly ConcurrentDictionary<int, Transaction> _transactions = new();
    private int _lastInvoice = Random.Shared.Next(1000, 9000);

    public MonriTerminal(int port = 6666) : base(port) { }

    protected override async Task Session(NetworkStream stream, CancellationToken token)
    {
        var write = new SemaphoreSlim(1);
        CancellationTokenSource? pending = null;
        var frame = new List<byte>();
        var buffer = new byte[1024];
        int read;
        while ((read = await stream.ReadAsync(buffer, token)) > 0)
        {
            for (var i = 0; i < read; i++)
            {
                frame.Add(buffer[i]);
                if (frame.Count < 3 || frame[^2] != ETX || frame[^1] != NL) continue;
                var start = frame.IndexOf(STX);
                var text = start < 0 ? "" : Encoding.UTF8.GetString(frame.ToArray(), start + 1, frame.Count - start - 3);
                frame.Clear();
                Log("<- " + text);
                if (text == "001")
                {
                    pending?.Cancel();
                    continue;
                }
                var request = text.Split('|');
                if (request.Length > 1 && request[1] is "010" or "020" or "011" or "014")
                {
                    pending = CancellationTokenSource.CreateLinkedTokenSource(token);
                    _ = Transact(stream, write, request, pending.Token);
                }
                else
                    await Send(stream, write, Answer(request));
            }
        }
    }

    private string Answer(string[] request)
    {
        var terminal = request[0];
        switch (request.Length > 1 ? request[1] : "")
        {
            case "040":
                return $"040|{terminal}|1";
            case "030" when request.Length > 3 && int.TryParse(request[2], out var invoice):
                return $"030|{terminal}|{(_transactions.ContainsKey(invoice) ? 1 : 0)}";
            default:
                return Error(terminal, InvalidRequestType, "Invalid request type");
        }
    }

    private async Task Transact(NetworkStream stream, SemaphoreSlim write, string[] request, CancellationToken cancel)
    {
        var terminal = request[0];
        try
        {
            await Send(stream, write, $"001|{terminal}|3|Insert card");
            // The card step is only a fixed wait of CardDelayMs, and every transaction that gets
            // past it is approved, whereas a real terminal waits for the cardholder and can
            // decline.
            await Task.Delay(CardDelayMs, cancel);
        }
        catch (OperationCanceledException)
        {
            await Send(stream, write, Error(terminal, EcrAborted, "Transaction aborted by ECR"));
            return;
        }

        var type = request[1] switch { "011" => "2", "014" => "6", "020" => "15", _ => "1" };
        var amount = int.Parse(request[3]);
        if (type == "6")
        {
            if (!_transactions.TryGetValue(int.Parse(request[2]), out var original))
            {
                await Send(stream, write, Error(terminal, VoidNoTransactionFound, "Void: no transaction found"));
                return;
            }
            if (original.Voided)
            {
                await Send(stream, write, Error(terminal, TransactionAlreadyVoided, "Transaction already voided"));
                return;
            }
            original.Voided = true;
            amount = original.Amount;
        }

        var invoice = Interlocked.Increment(ref _lastInvoice);
        _transactions[invoice] = new Transaction(invoice, amount, type);
        var now = DateTime.Now;
        var reply = new string[72];
        Array.Fill(reply, "");
        reply[0] = "010"; reply[1] = terminal; reply[2] = amount.ToString(); reply[3] = amount.ToString();
        reply[5] = "EUR"; reply[6] = "************" + Random.Shared.Next(1000, 10000); reply[7] = invoice.ToString();
        reply[8] = now.AddYears(3).ToString("yyMM"); reply[9] = Random.Shared.Next(100000, 1000000).ToString();
        reply[10] = "0"; reply[11] = "APPROVED"; reply[12] = "1"; reply[13] = type;
        reply[15] = now.ToString("yy/MM/dd", CultureInfo.InvariantCulture); reply[16] = now.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
        reply[18] = "MASTERCARD"; reply[19] = "1"; reply[22] = "1"; reply[24] = invoice.ToString("D6"); reply[25] = "STANDIN-MID";
        reply[26] = "Stand-in merchant"; reply[29] = "0"; reply[35] = "2"; reply[45] = "1"; reply[53] = "0"; reply[56] = "0"; reply[57] = "0";
        reply[67] = "Stand-in acquirer"; reply[68] = "1"; reply[71] = Guid.NewGuid().ToString("N")[..12];
        await Send(stream, write, string.Join('|', reply));
    }

    private static string Error(string terminal, int code, string message) => $"002|{terminal}|{code}|{message}";

    private async Task Send(NetworkStream stream, SemaphoreSlim write, string text)
    {
        Log("-> " + text);
        var payload = Encoding.UTF8.GetBytes(text);
        var data = new byte[payload.Length + 3];
        data[0] = STX;
        payload.CopyTo(data, 1);
        data[^2] = ETX;
        data[^1] = NL;
        await write.WaitAsync();
        try { await stream.WriteAsync(data); }
        finally { write.Release(); }
    }
}
