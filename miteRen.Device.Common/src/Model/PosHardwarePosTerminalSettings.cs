/*
 * Holds settings for a POS payment terminal: its type name, an optional id and credentials, and
 * two printing switches.
 */
namespace miteRen.Device.Common.Model;

public class PosHardwarePosTerminalSettings
{
    public bool PrintWithMiteRen { get; set; }
    public bool PrintIssuerCopy { get; set; }

    public string POSTerminalType { get; set; } = string.Empty;
    public string? TerminalId { get; set; }
    public string? Username { get; set; }
    public string? Password { get; set; }
}
