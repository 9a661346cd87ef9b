namespace miteRen.Common.DTOs;

/// <summary>
/// The register (cash desk) this device is bound to.
/// </summary>
public class RegisterInfoDto
{
    public string RegisterId { get; set; } = string.Empty;
    public string RegisterCode { get; set; } = string.Empty;
    public int RegisterLastNumber { get; set; }
    public int RegisterLastYear { get; set; }
    public DateTime StartDate { get; set; }

    /// <summary>
    /// A register counts once the device is bound to one, i.e. it carries the register's id.
    /// </summary>
    public static bool IsRegisterValid(RegisterInfoDto? register) => !string.IsNullOrEmpty(register?.RegisterId);
}
