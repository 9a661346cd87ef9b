using miteRen.Device.Common.Emitters;

namespace miteRen.Device.Common.Interfaces
{
    /// <summary>
    /// Provides instances of <see cref="IEscPosPrinter"/> for providing ESC/POS commands to printers
    /// </summary>
    public interface IEscPosPrinterProvider
    {
        /// <summary>
        /// Every factory method defaults printerType to EPSON, so omitting it passes EPSON, not
        /// EPSONESC.
        /// </summary>
        IEscPosPrinter GetSerialPrinter(string bluetoothIdOrCOMPort, PrinterType printerType = PrinterType.EPSON);

        IEscPosPrinter GetNetworkPrinter(string ip, PrinterType printerType = PrinterType.EPSON);

        IEscPosPrinter GetWindowsPrinter(string printerName, PrinterType printerType = PrinterType.EPSON);

        IEscPosPrinter GetBluetoothPrinter(string address, PrinterType printerType = PrinterType.EPSON);
    }
}
