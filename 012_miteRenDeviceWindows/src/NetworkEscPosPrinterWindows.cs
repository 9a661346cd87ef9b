using System.Net.Sockets;
using System.Text;
using miteRen.Device.Common;
using miteRen.Device.Common.Interfaces;

namespace miteRen.Device.Windows;

/// <summary>
/// Sends the buffered ESC/POS commands to a network printer over raw TCP on port 9100, opening a
/// fresh connection for each print.
/// </summary>
public class NetworkEscPosPrinterWindows : EscPosPrinterBase, IEscPosPrinter
{
    public NetworkEscPosPrinterWindows(string ip, PrinterType printerType = PrinterType.THERMAL)
    {
        InitPrinter(ip, ip, printerType);
    }

    public override async Task<bool> Print(string dokName = "")
    {
        // The 10 ms yield makes the method asynchronous before the connect and write, which are
        // blocking calls.
        await Task.Delay(10);
        TcpClient _client = new TcpClient();

        try
        {
            lastErrorMessage = "";
            _client.Connect(PrinterName, 9100);

            if (!_client.Connected)
            {
                lastErrorMessage = "Ne najdem tiskalnika na naslovu " + PrinterName;
                return false;
            }

            // Round-tripping the buffer through UTF-8 text replaces any byte sequence that is not
            // valid UTF-8, so the bytes sent can differ from those buffered.
            var byteBuffer = Encoding.UTF8.GetString(commandBuffer.ToArray());
            byte[] data = Encoding.UTF8.GetBytes(byteBuffer);
            _client.GetStream().Write(data, 0, data.Count());
            _client.GetStream().Close();
            // The pause after closing the stream gives the printer time to take the data before
            // the socket is torn down.
            await Task.Delay(100);
        }
        catch (Exception ex)
        {
            lastErrorMessage = ex.Message;
            return false;
        }
        finally
        {
            _client.Close();
            _client.Dispose();
        }

        return true;
    }
}
