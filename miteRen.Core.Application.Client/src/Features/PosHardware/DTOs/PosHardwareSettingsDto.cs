/*
 * Groups the settings of one device under its id. DeviceType starts as POSCommon. The printer,
 * reader, display and terminal settings objects are each created up front, so a new instance holds
 * all four, not null, whatever its type.
 */
using miteRen.Device.Common.Model;

namespace miteRen.Core.Application.Client.Features.PosHardware.DTOs;

public class PosHardwareSettingsDto
{
    public string DeviceId { get; set; } = string.Empty;

    public Device.Common.Enums.PosDeviceType? DeviceType { get; set; } = Device.Common.Enums.PosDeviceType.POSCommon;
    public PosHardwarePrinterSettings PrinterSettings { get; set; } = new PosHardwarePrinterSettings();
    public PosHardwareReaderSettings ReaderSettings { get; set; } = new PosHardwareReaderSettings();
    public PosHardwareDisplaySettings DisplaySettings { get; set; } = new PosHardwareDisplaySettings();
    public PosHardwarePosTerminalSettings PosTerminalSettings { get; set; } = new PosHardwarePosTerminalSettings();
} 
