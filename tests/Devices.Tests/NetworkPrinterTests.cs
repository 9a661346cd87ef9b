using miteRen.Device.Common;
using miteRen.Device.Common.Emitters;
using miteRen.Device.Common.Model;
using miteRen.Device.Common.Services;
using miteRen.Device.Windows;
using PrinterStandIn;

namespace Devices.Tests;

/// <summary>A receipt printed through 012's NetworkEscPosPrinterWindows arrives at the printer stand-in.</summary>
public sealed class NetworkPrinterTests : IDisposable
{
    private readonly string _output = Path.Combine(Path.GetTempPath(), $"printer-{Guid.NewGuid():N}.bin");
    private readonly NetworkPrinter _printer;

    public NetworkPrinterTests()
    {
        // The program always prints to port 9100 of the address in the hardware record.
        _printer = new NetworkPrinter(9100, _output);
        _printer.StartAsync().Wait();
    }

    public void Dispose()
    {
        _printer.Stop();
        File.Delete(_output);
    }

    [Fact]
    public async Task Receipt_bytes_arrive_unchanged()
    {
        var emitter = new CommandEmitterProvider().GetCommandEmitter(new PosPrinterType { Type = PrinterType.EPSON }, new PosHardwarePrinterSettings { LineCharCount = 32 });
        // Slovenian letters give the receipt bytes of 0x80 and above, so any re-encoding on the
        // way would show up in the comparison.
        var receipt = new[] { emitter.PrintLine("Račun 42"), emitter.PrintLine("Čokolada             2,50"), emitter.PrintLine("Žemlja                0,80"), emitter.FullCut() }
            .SelectMany(b => b).ToArray();
        Assert.Contains(receipt, b => b >= 0x80);

        var printer = new EscPosPrinterProviderWindows().GetNetworkPrinter("127.0.0.1");
        printer.Write(receipt);
        // LastErrorMessage becomes the assertion message if Print reports a failure.
        Assert.True(await printer.Print(), printer.LastErrorMessage);

        for (var i = 0; i < 100 && _printer.JobsReceived == 0; i++) await Task.Delay(50);
        Assert.Equal(receipt, File.ReadAllBytes(_output));
    }
}
