/*
 * Reports the outcome of a mail operation; Success and SucceededBeforeOAuth are aliases of OK and
 * NeedAuth and share their values.
 */
namespace miteRen.Common.Enumerations.Email;

public enum MailResultStatus
{
    Error = 0,
    OK = 1,
    NeedAuth = 2,
    InQueue = 3,
    Success = OK,
    SucceededBeforeOAuth = NeedAuth,
    RegularAuthenticationFailed = 4,
}
