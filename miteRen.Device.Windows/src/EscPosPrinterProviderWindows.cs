using miteRen.Device.Common;
using miteRen.Device.Common.Interfaces;

namespace miteRen.Device.Windows;

/// <summary>
/// Hands out ESC/POS printers for each transport; every call builds a new instance, so nothing is
/// shared or cached between callers.
/// </summary>
public class EscPosPrinterProviderWindows : IEscPosPrinterProvider
{
    public IEscPosPrinter GetNetworkPrinter(string ip, PrinterType printerType = PrinterType.EPSON)
    {
        return new NetworkEscPosPrinterWindows(ip, printerType);
    }

    public IEscPosPrinter GetSerialPrinter(string bluetoothIdOrCOMPort, PrinterType printerType = PrinterType.EPSON)
    {
        return new SerialEscPosPrinterWindows(bluetoothIdOrCOMPort, printerType);
    }

    public IEscPosPrinter GetWindowsPrinter(string printerName, PrinterType printerType = PrinterType.EPSON)
    {
        // The printer name is passed as both id and name.
        return new WindowsEscPosPrinter(printerName, printerName, printerType);
    }

    /// <summary>
    /// A paired Bluetooth printer shows up on Windows as a serial port, so it is printed to as one.
    /// </summary>
    public IEscPosPrinter GetBluetoothPrinter(string address, PrinterType printerType = PrinterType.EPSON)
    {
        return new SerialEscPosPrinterWindows(address, printerType);
    }
}
