/*
 * Contract for sending mail with IEmailService: a synchronous send that returns MailResult, an
 * asynchronous send that reports through callbacks, OAuth access-code exchange, refresh-token and
 * settings storage, and a check for configured email.
 */
using miteRen.Common.Enumerations.Email;
using miteRen.Common.Models.Email;

namespace miteRen.Core.Application.Client.Services.Email;

public partial interface IEmailService
{
    MailResult SendMailDirect(EmailModel Message, bool test = false);

    /// <summary>
    /// This returns a plain Task, so success and failure reach the caller only through the optional
    /// callbacks, which default to null.
    /// </summary>
    Task SendMailDirectAsync(
        EmailModel Message, Func<Task<MailResultStatus?>> AuthenticateEmail,
        Action SendingSuccessful = null, Action<string> SendingFailed = null, bool test = false);

    Task<UserInfo> ProcessOAuthAccessCode(string username, string code, EmailProvider provider);
    Task<MailResultStatus?> TestEmailAsync(Func<Task<MailResultStatus?>> AuthenticateEmail = null, Action SendingFailed = null);
    void SaveSettings(string username, string refreshToken);
    void SaveRefreshToken(string refreshToken);
    Task<string> GetUsername();
    bool HasEmailSet();
}
