// Stand-in for the mail server: `dotnet run --project stubs/SmtpStandIn -- PORT [FOLDER]` receives
// mail on 127.0.0.1:PORT and saves each message to FOLDER (default: ./mail) as .eml.
var port = args.Length > 0 ? int.Parse(args[0]) : 2525;
var folder = args.Length > 1 ? args[1] : Path.Combine(Environment.CurrentDirectory, "mail");
var server = new SmtpStandIn.SmtpStandInServer(port, folder);
await server.StartAsync();
Console.WriteLine($"SMTP stand-in on 127.0.0.1:{port}, saving to {folder}. Enter or Ctrl+C stops it.");
// Without a console (stdin at its end) only Ctrl+C or SIGTERM stops it.
var stopped = new TaskCompletionSource();
Console.CancelKeyPress += (_, e) => { e.Cancel = true; stopped.TrySetResult(); };
using var sigterm = System.Runtime.InteropServices.PosixSignalRegistration.Create(
    System.Runtime.InteropServices.PosixSignal.SIGTERM, c => { c.Cancel = true; stopped.TrySetResult(); });
_ = Task.Run(() => { if (Console.ReadLine() != null) stopped.TrySetResult(); });
await stopped.Task;
server.Stop();
