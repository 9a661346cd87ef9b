/*
 * Lists the printer drivers that can be picked, with ids 1 and 2. GetItems builds a new list on
 * every call, so a caller can change the list without affecting later calls.
 */
namespace miteRen.Core.Application.Client.Features.PosHardware.DTOs;

public class PosDeviceDriverDto
{
    public int? Id { get; set; }
    public string Name { get; set; } = string.Empty;
}

public static class PosDeviceDriverRepository
{
    public static List<PosDeviceDriverDto> GetItems()
    {
        return
        [
            new PosDeviceDriverDto() { Id = 1, Name = "ESC/POS" },
            new PosDeviceDriverDto() { Id = 2, Name = "Grafično" }
        ];
    }
}
