namespace miteRen.Device.Common.Utilities;

/// <summary>
/// ASCII control characters that frame payment terminal messages.
/// </summary>
public static class ControlCharacters
{
    public const char STX = '\x02';
    public const char ETX = '\x03';
    public const char ACK = '\x06';
    public const char NAK = '\x15';
    public const char FS = '\x1C';
}
