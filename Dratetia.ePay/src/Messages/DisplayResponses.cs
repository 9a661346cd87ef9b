/*
 * Enums for terminal screen dialogs: button kinds, input modes, result codes, fonts and layout
 * flags. They are separate from the ticket enums of the same names and use their own values.
 */
namespace Dratetia.ePay.Messages;

#region ScreenDisplay messages

public enum ButtonType
{
    OK = 1,
    Stop = 2,
    Corr = 3,
    Help = 4,
    Menu = 5,
    Blanco = 6,
    OnScreen1 = 11,
    OnScreen2 = 12,
    OnScreen3 = 13
}

public enum InputScreenType
{
    Alphanumeric = 1,
    Amount = 2,
    Numeric = 3,
    IP = 4,
    Password = 5
}

public enum ScreenDisplayResult
{
    DeviceOrCommError = -1,
    Error = 0,
    Timeout = 1,
    CompletedOK = 2,
    CommandPressed = 3,
    EnteredValue = 4,
    SelectedItem = 5,
    PasswordNotOk = 6,
    PasswordOk = 7,
    AdditionalInfo = 8,
    KeyPressed = 10,
    Aborted = 11,
}

public enum TextFont
{
    Normal = 1,
    Bold = 2,
    Small = 3
}

/// <summary>
/// Horizontal, vertical and region choices each use their own bits, and the center or Body values
/// are the two neighbouring flags combined, e.g. Top|Bottom is 48.
/// </summary>
[Flags]
public enum TextLayout
{
    Left = 1,
    Right = 2,
    HorizontalCenter = 3,
    Top = 16,
    Bottom = 32,
    VerticalCenter = 48,
    NewlineBefore = 256,
    NewlineAfter = 512,
    Header = 4096,
    Footer = 8192,
    Body = 12288
}
#endregion
