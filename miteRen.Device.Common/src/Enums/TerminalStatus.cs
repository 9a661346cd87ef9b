/*
 * States 0 to 6; None is zero and so is the default.
 */
namespace miteRen.Device.Common.Enums
{
    public enum TerminalStatus
    {
        None = 0,
        Working = 1,
        Hold = 2,
        Error = 3,
        Cancel = 4,
        Timeout = 5,
        Success = 6
    }
}
