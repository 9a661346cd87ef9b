// Stand-in for the Croatian CIS fiscal service: `dotnet run --project stubs/CisStandIn -- PORT [--trust]`.
// Point the client at it with "CISUrl": "https://127.0.0.1:PORT/FiskalizacijaService" in settings.json;
// the client checks the server certificate, so run it with --trust (or trust the certificate otherwise).
var server = new FiscalStandIn.CisServer { TrustCertificate = args.Contains("--trust"), Log = Console.WriteLine };
await server.StartAsync(args.Length > 0 && int.TryParse(args[0], out var port) ? port : 8449);
Console.WriteLine($"CIS stand-in on {server.Address}" + (server.TrustCertificate ? " (its certificate is trusted while it runs)" : ""));
var stop = new TaskCompletionSource();
using var onInterrupt = System.Runtime.InteropServices.PosixSignalRegistration.Create(System.Runtime.InteropServices.PosixSignal.SIGINT, c => { c.Cancel = true; stop.TrySetResult(); });
using var onTerminate = System.Runtime.InteropServices.PosixSignalRegistration.Create(System.Runtime.InteropServices.PosixSignal.SIGTERM, c => { c.Cancel = true; stop.TrySetResult(); });
await stop.Task;
await server.Stop();
