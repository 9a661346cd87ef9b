/*
 * Builds the connection interfaces offered for a device type on a platform. The ids stay fixed at
 * 1, 2 and 3, while the name of entry 1 depends on the platform.
 */
using miteRen.Common.Enumerations;

namespace miteRen.Core.Application.Client.Features.PosHardware.DTOs;

public class PosDeviceInterfaceDto
{
    public int? Id { get; set; }
    public string Name { get; set; } = string.Empty;
}

public static class PosDeviceInterfaceRepository
{
    /// <summary>
    /// Entry 1 is named Serial on Windows and Bluetooth elsewhere. Network (id 2) is added only for
    /// printers and POS terminals, and Windows printer (id 3) only for printers on Windows. So a
    /// printer on Windows gets three entries, a terminal on Windows gets two, and a null type gets
    /// one.
    /// </summary>
    public static List<PosDeviceInterfaceDto> GetItems(Device.Common.Enums.PosDeviceType? type, PlatformId platform = PlatformId.Windows)
    {
        var items = new List<PosDeviceInterfaceDto>() { new PosDeviceInterfaceDto() { Id = 1, Name = platform == PlatformId.Windows ? "Serial" : "Bluetooth" } };

        if (type == Device.Common.Enums.PosDeviceType.Printer || type == Device.Common.Enums.PosDeviceType.POSTerminal)
        {
            items.Add(new PosDeviceInterfaceDto() { Id = 2, Name = "Network" });

            if (platform == PlatformId.Windows && type != Device.Common.Enums.PosDeviceType.POSTerminal)
                items.Add(new PosDeviceInterfaceDto() { Id = 3, Name = "Windows printer" });
        }

        return items;
    }
}
