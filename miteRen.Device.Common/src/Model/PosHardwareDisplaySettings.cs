/*
 * Holds the settings of a POS hardware display: by default 2 rows of 20 characters, cursor and
 * diacritics switches, two default text lines, and device commands kept as text.
 */
namespace miteRen.Device.Common.Model;

public class PosHardwareDisplaySettings
{
    public bool Cursor { get; set; }
    public int LineDigitCount { get; set; } = 20;
    public int Rows { get; set; } = 2;
    /// <summary>
    /// Each command is stored as semicolon-separated tokens; nothing in this class turns them into
    /// bytes.
    /// </summary>
    public string EnableCursorCommand { get; set; } = "1F;43;01";
    public string DisableCursorCommand { get; set; } = "1F;43;00";
    public string ClearDisplayCommand { get; set; } = "0C";
    public string CharSetCommand { get; set; } = "1B;52;0B";
    public string CodepageCommand { get; set; } = "1B;74;13";
    public string InitializeCommand { get; set; } = "1B;40";
    public string SetTimeCommand { get; set; } = "1F;54";
    public string DefaultText1 { get; set; } = string.Empty;
    public string DefaultText2 { get; set; } = string.Empty;
    public bool EnableDiacritics { get; set; } = true;
}
