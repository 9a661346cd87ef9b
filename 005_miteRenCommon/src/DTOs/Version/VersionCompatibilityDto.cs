namespace miteRen.Common.DTOs.Version;

/// <summary>
/// The server's answer to whether this client version may run, and whether a newer one exists.
/// </summary>
public class VersionCompatibilityDto
{
    public bool IsCompatible { get; set; }
    public bool UpdateExists { get; set; }
    public VersionDto? ServerVersion { get; set; }
}
