// Stand-in for a Bankart card terminal (TCP): frames are STX, ISO-8859-2 text, ETX, then an LRC byte
// (XOR of the text and ETX); the register's frames start with one extra STX. Fields are separated by
// FS. Each valid frame is acknowledged with ACK (an invalid LRC with NAK). A sale (01), refund (05)
// or void (10, 11) is answered with a hold message ("20", card prompt, repeated every 3 s while the
// card is awaited), then an answer ("10") for the requested amount with a new transaction number; the
// cancel request ("23") during the card prompt ends the transaction with an error message ("22").
using System.Collections.Concurrent;
using System.Net.Sockets;
using System.Text;

namespace TerminalStandIns;

public sealed class BankartTerminal : TcpTerminal
{
    private const char STX = '\x02', ETX = '\x03', ACK = '\x06', NAK = '\x15', FS = '\x1C';
    private static readonly Encoding LatinCE;

    static BankartTerminal()
    {
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        LatinCE = Encoding.GetEncoding(28592);
    }

    private readonly ConcurrentDictionary<string, string> _amounts = new();
    private int _lastTransaction = Random.Shared.Next(100000, 900000);

    public BankartTerminal(int port = 2000) : base(port) { }

    /// <summary>Milliseconds between the repeats of the card prompt.</summary>
    public int HoldRepeatMs { get; set; } = 3000;

    protected override async Task Session(NetworkStream stream, CancellationToken token)
    {
        var write = new SemaphoreSlim(1);
        CancellationTokenSource? pending = null;
        string lastSent = "";
        var received = new StringBuilder();
        var buffer = new byte[1024];
        int read;
        while ((read = await stream.ReadAsync(buffer, token)) > 0)
        {
            received.Append(LatinCE.GetString(buffer, 0, read));
            while (received.Length > 0)
            {
                if (received[0] == ACK) { received.Remove(0, 1); continue; }
                if (received[0] == NAK) { received.Remove(0, 1); await Send(stream, write, lastSent); continue; }
                var text = received.ToString();
                var etx = text.IndexOf(ETX);
                if (etx < 0 || etx + 1 >= text.Length) break;
                received.Remove(0, etx + 2);
                var stx = text.LastIndexOf(STX, etx);
                if (stx < 0) continue;
                var body = text.Substring(stx + 1, etx - stx - 1);
                if (Lrc(body + ETX) != text[etx + 1])
                {
                    await Send(stream, write, NAK.ToString());
                    continue;
                }
                Log("<- " + body.Replace(FS, '|'));
                await Send(stream, write, ACK.ToString());
                if (body.StartsWith("23"))
                {
                    pending?.Cancel();
                    continue;
                }
                pending = CancellationTokenSource.CreateLinkedTokenSource(token);
                _ = Transact(stream, write, body, pending.Token, s => lastSent = s);
            }
        }
    }

    private async Task Transact(NetworkStream stream, SemaphoreSlim write, string body, CancellationToken cancel, Action<string> sent)
    {
        var fields = body.Split(FS);
        var head = fields[0];
        var terminal = head.Substring(2, 4);
        var type = head.Substring(10, 2);
        var originalNumber = head.Length > 15 ? head[15..] : "";
        var frame = Frame($"20{terminal}00VSTAVI/POTEGNI KARTICO");
        try
        {
            // The prompt is sent again every HoldRepeatMs while the card is awaited, as the register's own
            // terminal simulation (BankartTestResponse prompts) repeats it.
            for (var waited = 0; waited == 0 || waited < CardDelayMs; waited += HoldRepeatMs)
            {
                sent(frame);
                await Send(stream, write, frame);
                await Task.Delay(Math.Max(0, Math.Min(HoldRepeatMs, CardDelayMs - waited)), cancel);
            }
        }
        catch (OperationCanceledException)
        {
            frame = Frame($"22{terminal}00PREKINJENO");
            sent(frame);
            await Send(stream, write, frame);
            return;
        }

        var amount = fields.Length > 1 ? fields[1] : "";
        if (type is "10" or "11" && originalNumber.Length > 0)
        {
            if (!_amounts.TryRemove(originalNumber, out var original))
            {
                frame = Frame($"22{terminal}00TRANSAKCIJA NE OBSTAJA");
                sent(frame);
                await Send(stream, write, frame);
                return;
            }
            amount = original;
        }
        if (type is not ("01" or "05" or "10" or "11"))
        {
            frame = Frame($"22{terminal}00NEPODPRTA TRANSAKCIJA");
            sent(frame);
            await Send(stream, write, frame);
            return;
        }

        var number = Interlocked.Increment(ref _lastTransaction).ToString("D6");
        if (type == "01") _amounts[number] = amount;
        var now = DateTime.Now;
        var reply = new string[57];
        Array.Fill(reply, "");
        reply[0] = $"10{terminal}{head.Substring(6, 4)}{type}02{number}0001{now:ddMMyyHHmmss}";
        reply[1] = amount;
        reply[3] = fields.Length > 3 ? fields[3] : "+0";
        reply[4] = fields.Length > 4 ? fields[4] : "978";
        reply[5] = "C"; reply[6] = "************" + Random.Shared.Next(1000, 10000); reply[7] = now.AddYears(3).ToString("yyMM");
        reply[10] = Random.Shared.Next(100000, 1000000).ToString(); reply[11] = "STANDIN1"; reply[12] = "STANDINMID";
        reply[13] = "MASTERCARD"; reply[20] = "ODOBRENO"; reply[24] = "0"; reply[26] = "0"; reply[28] = "000"; reply[29] = "00";
        reply[34] = Random.Shared.NextInt64(100000000000, 1000000000000).ToString(); reply[35] = "1";
        frame = Frame(string.Join(FS, reply));
        sent(frame);
        await Send(stream, write, frame);
    }

    private static char Lrc(string text)
    {
        byte lrc = 0;
        foreach (var b in LatinCE.GetBytes(text)) lrc ^= b;
        return (char)lrc;
    }

    private static string Frame(string body) => STX + body + ETX + Lrc(body + ETX);

    private async Task Send(NetworkStream stream, SemaphoreSlim write, string text)
    {
        if (text.Length == 0) return;
        Log("-> " + text.Replace(FS, '|'));
        await write.WaitAsync();
        try { await stream.WriteAsync(LatinCE.GetBytes(text)); }
        finally { write.Release(); }
    }
}
