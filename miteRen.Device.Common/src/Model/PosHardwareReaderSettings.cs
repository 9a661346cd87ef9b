/*
 * Holds reader hardware settings; the only one is the string testSetting.
 */
namespace miteRen.Device.Common.Model;

public class PosHardwareReaderSettings
{
    public string testSetting { get; set; } = string.Empty;
}
