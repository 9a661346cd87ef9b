// Stand-ins for the payment terminals, on 127.0.0.1:
//   dotnet run --project stubs/TerminalStandIns -- bankart [port] [card delay ms]  (TCP, port 2000 unless given)
//   dotnet run --project stubs/TerminalStandIns -- monri [port]                   (TCP, port 6666 unless given)
//   dotnet run --project stubs/TerminalStandIns -- lannezo [port] [user] [password] (HTTP, port 8080 unless given)
// Stops on Enter, Ctrl+C or SIGTERM.
using System.Runtime.InteropServices;
using TerminalStandIns;

var kind = args.Length > 0 ? args[0].ToLowerInvariant() : "";
int Port(int fallback) => args.Length > 1 ? int.Parse(args[1]) : fallback;
Action stop;
int port;
switch (kind)
{
    case "bankart": { var t = new BankartTerminal(Port(2000)); if (args.Length > 2) t.CardDelayMs = int.Parse(args[2]); await t.StartAsync(); (stop, port) = (t.Stop, t.Port); break; }
    case "monri": { var t = new MonriTerminal(Port(6666)); await t.StartAsync(); (stop, port) = (t.Stop, t.Port); break; }
    case "lannezo":
        {
            var t = new LannezoTerminal(Port(8080), args.Length > 2 ? args[2] : null, args.Length > 3 ? args[3] : null);
            await t.StartAsync(); (stop, port) = (t.Stop, t.Port); break;
        }
    default:
        Console.Error.WriteLine("usage: TerminalStandIns bankart|monri|lannezo [port] [user password (lannezo)]");
        return 2;
}
Console.WriteLine($"{kind} terminal stand-in listening on 127.0.0.1:{port}. Press Enter or Ctrl+C to stop.");

var stopped = new TaskCompletionSource();
Console.CancelKeyPress += (_, e) => { e.Cancel = true; stopped.TrySetResult(); };
using var sigterm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stopped.TrySetResult(); });
_ = Task.Run(() => { if (Console.ReadLine() != null) stopped.TrySetResult(); });
await stopped.Task;
stop();
return 0;
