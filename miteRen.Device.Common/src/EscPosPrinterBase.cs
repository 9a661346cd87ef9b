/*
 * Shared base for ESC/POS printers. Callers set the printer's identity with InitPrinter and append
 * raw command bytes to a shared buffer with Write, and subclasses implement Connect and Print.
 * Device work can be wrapped in RunWithTimeout or WaitWithTimeout, which limit it to a clamped
 * timeout and put the operation's name in the error.
 */
namespace miteRen.Device.Common;
/// <summary>
/// Base class for ESC/POS printer implementations.
/// Provides common functionality for building and printing ESC/POS commands.
/// </summary>
public abstract class EscPosPrinterBase : Interfaces.IEscPosPrinter
{
    public int AfterPrintDelay { get; set; } = 500;
    public int TimeoutInMilliseconds { get; set; } = 3000;
    protected string lastErrorMessage = "";
    public string LastErrorMessage => lastErrorMessage;
    private string printerId = string.Empty;
    private string printerName = string.Empty;
    public string PrinterName => printerName;
    public string PrinterId => printerId;
    private PrinterType printerType;
    public PrinterType PrinterType => printerType;
    /// <summary>
    /// Clamps the configured value to 1000–30000 ms, so 500 gives one second and 60000 gives thirty
    /// seconds.
    /// </summary>
    protected TimeSpan CommunicationTimeout =>
        TimeSpan.FromMilliseconds(Math.Clamp(TimeoutInMilliseconds, 1000, 30000));
    /// <summary>
    /// Bytes build up here in Write order until Clear empties them.
    /// </summary>
    protected List<byte> commandBuffer = [];

    public abstract Task<bool> Print(string dokName = "");
    public abstract Task<bool> Connect();

    protected EscPosPrinterBase()
    {
    }

    public void InitPrinter(string printerId = "", string printerName = "", PrinterType printerType = PrinterType.EPSONESC)
    {
        this.printerId = printerId;
        this.printerName = printerName;
        this.printerType = printerType;
    }

    protected async Task WaitWithTimeout(Task task, string operationName)
    {
        try
        {
            // WaitAsync only stops waiting; the awaited task is not cancelled and may keep
            // running.
            await task.WaitAsync(CommunicationTimeout);
        }
        catch (TimeoutException exception)
        {
            // Rethrown with the operation name and the effective timeout, e.g. "Connect timeout
            // (3000 ms)", keeping the original as the inner exception.
            throw new TimeoutException(
                $"{operationName} timeout ({(int)CommunicationTimeout.TotalMilliseconds} ms)",
                exception);
        }
    }

    protected Task RunWithTimeout(Action action, string operationName)
    {
        return WaitWithTimeout(Task.Run(action), operationName);
    }

    public void Write(params byte[][] bytes)
    {
        foreach (var data in bytes)
        {
            commandBuffer.AddRange(data);
        }
    }

    public void Write(byte[] bytes)
    {
        commandBuffer.AddRange(bytes);
    }

    public void Clear()
    {
        commandBuffer.Clear();
    }
}
