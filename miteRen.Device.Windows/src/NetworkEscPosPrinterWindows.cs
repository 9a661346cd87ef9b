/*
 * Sends buffered ESC/POS command bytes to a printer over a raw TCP socket. The constructor passes
 * the address to the base class as both id and name, and Endpoint turns that name into a host and
 * port for both Connect and Print. Connect only checks that a connection can be opened within the
 * base timeout and then drops it. Print opens a fresh connection on every call, writes the whole
 * commandBuffer in one go and closes it. Errors are caught and reported as a false result with the
 * text in lastErrorMessage.
 */
using System.Net.Sockets;
using System.Text;
using miteRen.Device.Common;
using miteRen.Device.Common.Interfaces;

namespace miteRen.Device.Windows;

public class NetworkEscPosPrinterWindows : EscPosPrinterBase, IEscPosPrinter
{
    public NetworkEscPosPrinterWindows(string ip, PrinterType printerType = PrinterType.EPSON)
    {
        InitPrinter(ip, ip, printerType);
    }

    /// <summary>
    /// Checks that the printer accepts a connection on port 9100; the connection is closed again.
    /// </summary>
    public override async Task<bool> Connect()
    {
        using var client = new TcpClient();
        try
        {
            lastErrorMessage = "";
            var (host, port) = Endpoint();
            await WaitWithTimeout(client.ConnectAsync(host, port), "Connect");
            return client.Connected;
        }
        catch (Exception ex)
        {
            lastErrorMessage = ex.Message;
            return false;
        }
    }

    // PosPrintService.SetPrinter passes "IP:Port"; a name without a port means port 9100.
    private (string host, int port) Endpoint()
    {
        var i = PrinterName.LastIndexOf(':');
        return i > 0 && int.TryParse(PrinterName[(i + 1)..], out var port) ? (PrinterName[..i], port) : (PrinterName, 9100);
    }

    public override async Task<bool> Print(string dokName = "")
    {
        await Task.Delay(10);
        TcpClient client = new TcpClient();

        try
        {
            lastErrorMessage = "";
            var (host, port) = Endpoint();
            // The synchronous connect blocks with no timeout of its own; a refused or unreachable
            // host throws and ends up in the catch below.
            client.Connect(host, port);

            if (!client.Connected)
            {
                lastErrorMessage = "Ne najdem tiskalnika na naslovu " + PrinterName;
                return false;
            }

            byte[] data = commandBuffer.ToArray();
            client.GetStream().Write(data, 0, data.Count());
            client.GetStream().Close();
            // The 100 ms pause runs after the stream is closed and before the finally block
            // releases the client.
            await Task.Delay(100);
        }
        catch (Exception ex)
        {
            lastErrorMessage = ex.Message;
            return false;
        }
        finally
        {
            client.Close();
            client.Dispose();
        }

        return true;
    }
}
