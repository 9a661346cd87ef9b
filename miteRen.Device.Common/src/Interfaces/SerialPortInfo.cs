/*
 * Pairs a port identifier with a display name, both starting as empty strings.
 */
namespace miteRen.Device.Common.Interfaces;

public class SerialPortInfo
{
    public string Id { get; set; } = string.Empty;

    public string Name { get; set; } = string.Empty;
}
