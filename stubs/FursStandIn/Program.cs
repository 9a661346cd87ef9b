// Stand-in for the Slovenian FURS fiscal service: `dotnet run --project stubs/FursStandIn -- PORT [--trust]`.
// Point the client at it with "FURSUrl": "https://127.0.0.1:PORT/v1/cash_registers" in settings.json.
var server = new FiscalStandIn.FursServer { TrustCertificate = args.Contains("--trust"), Log = Console.WriteLine };
await server.StartAsync(args.Length > 0 && int.TryParse(args[0], out var port) ? port : 9003);
Console.WriteLine($"FURS stand-in on {server.BaseAddress}" + (server.TrustCertificate ? " (its certificate is trusted while it runs)" : ""));
var stop = new TaskCompletionSource();
using var onInterrupt = System.Runtime.InteropServices.PosixSignalRegistration.Create(System.Runtime.InteropServices.PosixSignal.SIGINT, c => { c.Cancel = true; stop.TrySetResult(); });
using var onTerminate = System.Runtime.InteropServices.PosixSignalRegistration.Create(System.Runtime.InteropServices.PosixSignal.SIGTERM, c => { c.Cancel = true; stop.TrySetResult(); });
await stop.Task;
await server.Stop();
