namespace miteRen.Device.Common.Interfaces;

/// <summary>
/// Printers that the operating system's spooler knows, for sending raw bytes to.
/// </summary>
public interface IRawPrinter
{
    List<string> GetInstalledPrinters();
}
