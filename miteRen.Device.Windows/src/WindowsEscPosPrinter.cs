/*
 * Sends the bytes gathered in commandBuffer to a named printer through the Windows spooler.
 * Connect only checks that the printer can be opened and then closes it again. Print opens its own
 * handle, starts a document and a page, writes all bytes in one WritePrinter call, then ends the
 * page and document and closes the handle. Both methods turn errors into a false result with the
 * reason in lastErrorMessage, so callers read that field after a false.
 */
using System.Runtime.InteropServices;
using miteRen.Device.Common;
using miteRen.Device.Common.Interfaces;

namespace miteRen.Device.Windows;

/// <summary>
/// Sends the buffered ESC/POS commands to an installed Windows printer by name, as one RAW job
/// through the print spooler (winspool), so the driver passes the bytes on unchanged.
/// </summary>
public class WindowsEscPosPrinter : EscPosPrinterBase, IEscPosPrinter
{
    /// <summary>
    /// This constructor does not call InitPrinter, so the printer must be set up some other way
    /// before Connect or Print.
    /// </summary>
    public WindowsEscPosPrinter()
    {
    }

    public WindowsEscPosPrinter(string printerId, string printerName, PrinterType printerType = PrinterType.EPSON)
    {
        InitPrinter(printerId, printerName, printerType);
    }

    /// <summary>
    /// True when the spooler knows the printer and lets it be opened.
    /// </summary>
    public override Task<bool> Connect()
    {
        try
        {
            // Cleared first so that a message from an earlier call does not survive a successful
            // one.
            lastErrorMessage = "";
            if (!OpenPrinter(PrinterName, out var handle, IntPtr.Zero))
            {
                lastErrorMessage = "Ne najdem tiskalnika " + PrinterName;
                return Task.FromResult(false);
            }
            // The handle is only a probe and is closed at once; Print opens a fresh one.
            ClosePrinter(handle);
            return Task.FromResult(true);
        }
        catch (Exception ex)
        {
            lastErrorMessage = ex.Message;
            return Task.FromResult(false);
        }
    }

    public override async Task<bool> Print(string dokName = "")
    {
        // The short await hands the Task back to the caller before the blocking spooler calls run.
        await Task.Delay(10);
        var handle = IntPtr.Zero;
        try
        {
            lastErrorMessage = "";
            if (!OpenPrinter(PrinterName, out handle, IntPtr.Zero))
            {
                lastErrorMessage = "Ne najdem tiskalnika " + PrinterName;
                return false;
            }

            // An empty dokName falls back to a fixed name shown in the print queue. The level 1
            // passed below matches the DocInfo layout.
            var doc = new DocInfo { DocName = string.IsNullOrEmpty(dokName) ? "ESC/POS" : dokName, DataType = "RAW" };
            if (!StartDocPrinter(handle, 1, doc)) throw new InvalidOperationException("StartDocPrinter " + Marshal.GetLastWin32Error());
            try
            {
                StartPagePrinter(handle);
                var data = commandBuffer.ToArray();
                // A short write counts as failure: ok is true only when every byte of the buffer
                // was accepted.
                var ok = WritePrinter(handle, data, data.Length, out var written) && written == data.Length;
                // The page is ended before the error is thrown, so the job closes in order: page
                // here, document in finally, then handle.
                EndPagePrinter(handle);
                if (!ok) throw new InvalidOperationException("WritePrinter " + Marshal.GetLastWin32Error());
            }
            finally
            {
                EndDocPrinter(handle);
            }
        }
        catch (Exception ex)
        {
            lastErrorMessage = ex.Message;
            return false;
        }
        finally
        {
            // Runs on every path after a successful open, including when StartDocPrinter throws.
            if (handle != IntPtr.Zero) ClosePrinter(handle);
        }

        return true;
    }

    /// <summary>
    /// A class, not a struct, so it is marshalled as a pointer to the DOC_INFO_1 fields in this
    /// order. OutputFile left null sends the job to the printer rather than to a file.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private class DocInfo
    {
        public string DocName = "";
        public string? OutputFile;
        public string DataType = "RAW";
    }

    [DllImport("winspool.drv", EntryPoint = "OpenPrinterW", SetLastError = true, CharSet = CharSet.Unicode)]
    private static extern bool OpenPrinter(string printerName, out IntPtr printer, IntPtr defaults);

    [DllImport("winspool.drv", SetLastError = true)]
    private static extern bool ClosePrinter(IntPtr printer);

    [DllImport("winspool.drv", EntryPoint = "StartDocPrinterW", SetLastError = true, CharSet = CharSet.Unicode)]
    private static extern bool StartDocPrinter(IntPtr printer, int level, [In] DocInfo docInfo);

    [DllImport("winspool.drv", SetLastError = true)]
    private static extern bool EndDocPrinter(IntPtr printer);

    [DllImport("winspool.drv", SetLastError = true)]
    private static extern bool StartPagePrinter(IntPtr printer);

    [DllImport("winspool.drv", SetLastError = true)]
    private static extern bool EndPagePrinter(IntPtr printer);

    [DllImport("winspool.drv", SetLastError = true)]
    private static extern bool WritePrinter(IntPtr printer, byte[] bytes, int count, out int written);
}
