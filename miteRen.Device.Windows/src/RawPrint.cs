/*
 * Lists printer names from the Windows spooler by calling EnumPrinters twice. The first call
 * passes no buffer and only learns the size. The second fills unmanaged memory, which is read as
 * consecutive PrinterInfo4 records and freed in finally on every path.
 */
using System.Runtime.InteropServices;
using miteRen.Device.Common.Interfaces;

namespace miteRen.Device.Windows;

/// <summary>
/// Lists the printers of the Windows print spooler (winspool EnumPrinters, level 4: local and connected).
/// Where there is no spooler (not Windows) the list is empty.
/// </summary>
public class RawPrint : IRawPrinter
{
    private const int PRINTER_ENUM_LOCAL = 2, PRINTER_ENUM_CONNECTIONS = 4;

    public List<string> GetInstalledPrinters()
    {
        List<string> printers = [];
        if (!OperatingSystem.IsWindows())
            return printers;
        int flags = PRINTER_ENUM_LOCAL | PRINTER_ENUM_CONNECTIONS;
        // This sizing call returns false by design and its result is ignored. A needed of 0 means
        // there are no printers, so no memory is allocated.
        EnumPrinters(flags, null, 4, IntPtr.Zero, 0, out int needed, out _);
        if (needed == 0)
            return printers;
        IntPtr buffer = Marshal.AllocHGlobal(needed);
        try
        {
            if (!EnumPrinters(flags, null, 4, buffer, needed, out _, out int returned))
                return printers;
            int size = Marshal.SizeOf<PrinterInfo4>();
            for (int i = 0; i < returned; i++)
            {
                // Record i starts i * size bytes into the buffer. PtrToStructure copies the name
                // into a managed string, which is why the buffer can be freed afterwards.
                PrinterInfo4 info = Marshal.PtrToStructure<PrinterInfo4>(buffer + i * size);
                if (!string.IsNullOrEmpty(info.PrinterName))
                    printers.Add(info.PrinterName);
            }
        }
        finally
        {
            Marshal.FreeHGlobal(buffer);
        }
        return printers;
    }

    /// <summary>
    /// Field order and Unicode strings must match the native PRINTER_INFO_4 layout, or the stride
    /// used above and the names read will be wrong.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct PrinterInfo4
    {
        public string? PrinterName;
        public string? ServerName;
        public int Attributes;
    }

    [DllImport("winspool.drv", EntryPoint = "EnumPrintersW", SetLastError = true, CharSet = CharSet.Unicode)]
    private static extern bool EnumPrinters(int flags, string? name, int level, IntPtr printerEnum, int size, out int needed, out int returned);
}
