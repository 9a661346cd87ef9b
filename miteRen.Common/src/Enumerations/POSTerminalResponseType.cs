/*
 * Outcomes of a terminal exchange: Success (0), Busy, and eight error kinds from connection to
 * timeout.
 */
namespace miteRen.Common.Enumerations
{
    public enum POSTerminalResponseType
    {
        Success,
        ConnectionError,
        SendingError,
        ConfirmationError,
        ResponseError,
        ControlError,
        CancellationError,
        TimeoutError,
        Busy,
        Error
    }
}
