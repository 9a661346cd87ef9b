// Stand-in for a network ESC/POS receipt printer: `dotnet run --project stubs/PrinterStandIn -- [output file] [port]`.
// Listens on 127.0.0.1 (port 9100 unless given) and appends every byte received to the output file
// (printer-output.bin unless given). Stops on Enter or Ctrl+C.
using PrinterStandIn;

var path = Path.GetFullPath(args.Length > 0 ? args[0] : "printer-output.bin");
var port = args.Length > 1 ? int.Parse(args[1]) : 9100;

var printer = new NetworkPrinter(port, path);
await printer.StartAsync();
Console.WriteLine($"Printer stand-in listening on 127.0.0.1:{printer.Port}, saving to {path}. Press Enter or Ctrl+C to stop.");

var stopped = new TaskCompletionSource();
Console.CancelKeyPress += (_, e) => { e.Cancel = true; stopped.TrySetResult(); };
using var sigterm = System.Runtime.InteropServices.PosixSignalRegistration.Create(
    System.Runtime.InteropServices.PosixSignal.SIGTERM, c => { c.Cancel = true; stopped.TrySetResult(); });
_ = Task.Run(() => { if (Console.ReadLine() != null) stopped.TrySetResult(); });
await stopped.Task;
printer.Stop();
