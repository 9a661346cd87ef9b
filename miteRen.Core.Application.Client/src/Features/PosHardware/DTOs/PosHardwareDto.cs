/*
 * Describes one configured POS device: its id and name, its type, its connection details (IP and
 * port, serial port or Windows printer name), its driver and its settings text. The constructor
 * fills in interface and driver defaults for each device type. IsReadOnly flags devices that must
 * not be edited, and IPAddress joins IP and port into a single string.
 */
using System.Text;

namespace miteRen.Core.Application.Client.Features.PosHardware.DTOs;

public class PosHardwareDto
{

    public string Id { get; set; } = string.Empty;
    public string DeviceName { get; set; } = string.Empty;
    private Device.Common.Enums.PosDeviceType? _deviceType = default;
    public Device.Common.Enums.PosDeviceInterface DeviceInterface { get; set; } = default;
    public string IP { get; set; } = string.Empty;
    /// <summary>
    /// Every new instance starts with port 9100. Set Port to null to leave the port out of
    /// IPAddress.
    /// </summary>
    public int? Port { get; set; } = 9100;
    public string PlatformInterface { get; set; } = string.Empty;
    public string SerialPort { get; set; } = string.Empty;
    public string PrinterName { get; set; } = string.Empty;
    public string TypeId { get; set; } = string.Empty;
    public Device.Common.PrinterDriver PrinterDriverId { get; set; } = Device.Common.PrinterDriver.ESCPOS;
    public string Settings { get; set; } = string.Empty;
    public string InterfaceValue { get; set; } = string.Empty;
    public bool IsValid { get; set; } = true;
    /// <summary>
    /// Inner printers and terminals on the internal device interface can't be added, changed or removed.
    /// </summary>
    public bool IsReadOnly => InnerPrinterConfiguration.IsInnerPrinter(this)
        || (DeviceType == Device.Common.Enums.PosDeviceType.POSTerminal && DeviceInterface == Device.Common.Enums.PosDeviceInterface.internal_device);

    /// <summary>
    /// If the type is null or not one of the four handled here, DeviceType stays null and the field
    /// initialisers are kept. The interface is then the enum's zero value and the driver is
    /// ESC/POS.
    /// </summary>
    public PosHardwareDto(Device.Common.Enums.PosDeviceType? deviceType = default)
    {
        if (deviceType == Device.Common.Enums.PosDeviceType.Printer)
        {
            DeviceType = Device.Common.Enums.PosDeviceType.Printer;
            // For printers the ESC/POS default from the field initialiser is replaced by the
            // Windows driver.
            PrinterDriverId = Device.Common.PrinterDriver.WINDOWS;
            DeviceInterface = Device.Common.Enums.PosDeviceInterface.Network;
        }

        else if (deviceType == Device.Common.Enums.PosDeviceType.POSDisplay)

        {
            DeviceType = Device.Common.Enums.PosDeviceType.POSDisplay;
            DeviceInterface = Device.Common.Enums.PosDeviceInterface.Serial;
        }

        else if (deviceType == Device.Common.Enums.PosDeviceType.BarcodeReader)

        {
            DeviceType = Device.Common.Enums.PosDeviceType.BarcodeReader;
            DeviceInterface = Device.Common.Enums.PosDeviceInterface.Serial;
        }
        else if (deviceType == Device.Common.Enums.PosDeviceType.POSTerminal)

        {
            DeviceType = Device.Common.Enums.PosDeviceType.POSTerminal;
            DeviceInterface = Device.Common.Enums.PosDeviceInterface.Network;
        }
    }

    public Device.Common.Enums.PosDeviceType? DeviceType
    {
        get { return _deviceType; }
        set { _deviceType = value; }
    }

    public string IPAddress
    {
        get
        {
            // The builder starts from IP and appends the port only when Port is not null. With IP
            // "printer1" and port 9100 the result is "printer1:9100". With an empty IP and the
            // default port the result is just ":9100".
            StringBuilder sb = new StringBuilder(IP);

            if (Port != null)
                sb.Append($":{Port}");

            return sb.ToString();
        }
    }
}
