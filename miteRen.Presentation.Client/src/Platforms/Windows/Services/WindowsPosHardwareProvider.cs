using miteRen.Device.Common.Interfaces;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Presentation.Client.Platforms.Windows.Services;

/// <summary>
/// A Windows-specific service for interacting with POS (Point of Sale) hardware.
/// </summary>
/// <remarks>
/// This class provides methods to retrieve information about installed printers and serial ports on the system.
/// It utilizes abstraction interfaces for printer and serial port operations, ensuring a modular and extensible design.
/// </remarks>
public class WindowsPosHardwareProvider(IRawPrinter rawPrinter, ISerialPortProvider serialPortProvider) : IPosHardwareProvider
{
    private readonly IRawPrinter _rawProvider = rawPrinter;
    private readonly ISerialPortProvider _serialPortProvider = serialPortProvider;

    /// <summary>
    /// Passes straight through to the raw printer abstraction; whatever list it returns goes to the
    /// caller as is.
    /// </summary>
    public List<string> GetInstalledPrinters()
    {
        return _rawProvider.GetInstalledPrinters();
    }

    public List<SerialPortInfo> GetSerialPorts()
    {
        // The spread copies the provider's result into a new list, so callers can modify what they
        // get without touching the provider's collection.
        return [.. _serialPortProvider.GetSerialPorts()]; // Returns a list of available serial ports
    }
}
