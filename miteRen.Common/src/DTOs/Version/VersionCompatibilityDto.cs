namespace miteRen.Common.DTOs.Version;

/// <summary>
/// The server's answer whether this client version may work with it, and whether a newer client exists.
/// </summary>
public class VersionCompatibilityDto
{
    public bool IsCompatible { get; set; }
    public bool UpdateExists { get; set; }
    public VersionDto ServerVersion { get; set; } = new();
}
