/*
 * Sends mail by one of three routes, chosen on every call from freshly loaded settings: the Gmail
 * API, Microsoft Graph when MSID is on and GraphAPIRegistered is set, or otherwise SMTP through
 * MailKit. SendAsync does the routing and turns any exception into an Error result. The public
 * methods wrap it with the sign-in retry, the receipt attachment and the success or failure
 * callbacks. A missing or refused token gives NeedAuth rather than Error, and SendMailDirectAsync
 * and TestEmailAsync then hand control to the AuthenticateEmail delegate. ProcessOAuthAccessCode,
 * SaveSettings and SaveRefreshToken write the account name and token back through the one settings
 * loader that every method shares.
 */
using Google.Apis.Auth.OAuth2;
using Google.Apis.Auth.OAuth2.Flows;
using Google.Apis.Auth.OAuth2.Responses;
using Google.Apis.Gmail.v1;
using Google.Apis.Services;
using MailKit.Net.Smtp;
using MailKit.Security;
using Microsoft.Graph;
using Microsoft.Graph.Me.SendMail;
using Microsoft.Kiota.Abstractions.Authentication;
using MimeKit;
using miteRen.Common.DTOs.Email;
using miteRen.Common.Enumerations.Email;
using miteRen.Common.Models;
using miteRen.Common.Models.Email;
using System.Net;
using GraphModels = Microsoft.Graph.Models;

namespace miteRen.Core.Application.Client.Services.Email;

/// <summary>
/// Sends mail with the settings that IEmailSettingsLoader reads: through the Gmail API when the
/// account is Gmail, through Microsoft Graph (signed in by IVMSID) when it is Microsoft and the Graph
/// services are registered, otherwise over SMTP. A provider that has no token yet answers NeedAuth
/// (SucceededBeforeOAuth), which starts the caller's sign-in.
/// </summary>
public class EmailService : IEmailService
{
    /// <summary>Set by AddMicrosoftGraphAPI once IVMSID is registered.</summary>
    public static bool GraphAPIRegistered { get; set; }

    private const string GoogleClientId = "<GOOGLE_CLIENT_ID>";
    /// <summary>
    /// Shared by every method; most public paths call LoadSettings first, so each send or test sees
    /// the latest stored account.
    /// </summary>
    private readonly IEmailSettingsLoader Settings;

    public EmailService(IEmailSettingsLoader settings)
    {
        Settings = settings;
    }

    /// <summary>
    /// Blocks on SendAsync and has no sign-in retry or callbacks, so a missing token comes back as
    /// a NeedAuth result.
    /// </summary>
    public MailResult SendMailDirect(EmailModel Message, bool test = false)
        => SendAsync(Message, test).GetAwaiter().GetResult();

    public async Task SendMailDirectAsync(EmailModel Message, Func<Task<MailResultStatus?>> AuthenticateEmail,
        Action SendingSuccessful = null, Action<string> SendingFailed = null, bool test = false)
    {
        var result = await SendAsync(Message, test);
        // Without a token the caller signs in first; the message goes once the account tests OK.
        if (result.Status == MailResultStatus.NeedAuth && AuthenticateEmail != null
            && await AuthenticateEmail() == MailResultStatus.OK)
            result = await SendAsync(Message, test);
        // Exactly one callback runs: success only on OK, otherwise failure with the result's
        // message, which includes a NeedAuth left over after sign-in was declined or failed.
        if (result.Status == MailResultStatus.OK)
            SendingSuccessful?.Invoke();
        else
            SendingFailed?.Invoke(result.Message);
    }

    public async Task<UserInfo> ProcessOAuthAccessCode(string username, string code, EmailProvider provider)
    {
        Settings.LoadSettings();
        // An empty username falls back to the stored account name.
        var user = string.IsNullOrEmpty(username) ? Settings.Username : username;
        // Starts from the stored token, so an empty code returns the current state and saves
        // nothing.
        var info = new UserInfo { Username = user, Email = user, RefreshToken = Settings.RefreshToken ?? string.Empty };
        if (string.IsNullOrEmpty(code))
            return info;
        // For Office365 the code is exchanged through IVMSID; the access token it yields is what
        // gets stored as RefreshToken, and a failed exchange stores an empty string.
        if (provider == EmailProvider.Office365 && GraphAPIRegistered)
        {
            var vmsid = Settings.ServiceProvider.GetRequiredService<IVMSID>();
            info.RefreshToken = (await vmsid.GetTokens(user, vmsid.SendEmailScopes(), code))?.AccessToken ?? string.Empty;
        }
        else
        {
            // Google's sign-in is not rebuilt here: the code stands for the token.
            info.RefreshToken = code;
        }
        // Saved on both branches, which also replaces the loader's user name with user.
        SaveSettings(user, info.RefreshToken);
        return info;
    }

    public async Task<MailResultStatus?> TestEmailAsync(Func<Task<MailResultStatus?>> AuthenticateEmail = null, Action SendingFailed = null)
    {
        Settings.LoadSettings();
        MailResultStatus? status;
        try
        {
            // Gmail and Graph are judged only by whether a token exists or can be obtained,
            // without contacting a mail server; only the SMTP branch really connects and signs in.
            if (Settings.UseGmailAPI)
                status = string.IsNullOrEmpty(Settings.RefreshToken) ? MailResultStatus.NeedAuth : MailResultStatus.OK;
            else if (Settings.UseMSID && GraphAPIRegistered)
                status = await MicrosoftTokenAsync(false) == null ? MailResultStatus.NeedAuth : MailResultStatus.OK;
            else
            {
                using var client = new SmtpClient();
                await ConnectAsync(client);
                status = await AuthenticateAsync(client);
                await client.DisconnectAsync(true);
            }
        }
        catch (Exception)
        {
            // Any exception, a failed connect included, becomes Error; NeedAuth comes only from
            // the token checks or from AuthenticateAsync.
            status = MailResultStatus.Error;
        }
        // The delegate's answer replaces the status, so a successful sign-in returns OK and a null
        // answer returns null.
        if (status == MailResultStatus.NeedAuth && AuthenticateEmail != null)
            status = await AuthenticateEmail();
        // SendingFailed runs only for these two states; NeedAuth with no delegate, or a null
        // status, stays silent.
        if (status == MailResultStatus.Error || status == MailResultStatus.RegularAuthenticationFailed)
            SendingFailed?.Invoke();
        return status;
    }

    public void SaveSettings(string username, string refreshToken)
    {
        // No LoadSettings here: the user name is set on the loaded settings object, and the token
        // is handed to the loader's SaveRefreshToken.
        Settings.Username = username;
        Settings.SaveRefreshToken(refreshToken);
    }

    public void SaveRefreshToken(string refreshToken) => Settings.SaveRefreshToken(refreshToken);

    public Task<string> GetUsername()
    {
        Settings.LoadSettings();
        return Task.FromResult(Settings.Username);
    }

    public bool HasEmailSet()
    {
        Settings.LoadSettings();
        // A Gmail or MSID account counts as set once it has a user name, even before any token
        // exists; an SMTP account needs only a server name.
        return Settings.UseGmailAPI || Settings.UseMSID ? !string.IsNullOrEmpty(Settings.Username) : !string.IsNullOrEmpty(Settings.SMTPServer);
    }

    public async Task<Result<bool>> EmailReceiptAsync(EmailReceiptDto receipt, string pdfFilePath)
    {
        // The model carries only the PDF, named by the file part of its path, so C:\out\r-12.pdf
        // is attached as r-12.pdf.
        var result = await SendAsync(new EmailModel
        {
            EmailAttachments = [new EmailAttachment { File = pdfFilePath, Name = Path.GetFileName(pdfFilePath) }]
        }, false);
        // Any status but OK, NeedAuth included, becomes a Failure with the result's message; no
        // sign-in is attempted here.
        return result.Status == MailResultStatus.OK ? Result<bool>.Success(true) : Result<bool>.Failure(result.Message);
    }

    private async Task<MailResult> SendAsync(EmailModel model, bool test)
    {
        Settings.LoadSettings();
        try
        {
            // Order matters: UseGmailAPI wins over UseMSID, and MSID without GraphAPIRegistered
            // falls through to SMTP.
            if (Settings.UseGmailAPI)
                return await SendGmailAsync(BuildMessage(model));
            if (Settings.UseMSID && GraphAPIRegistered)
                return await SendGraphAsync(model, test);
            return await SendSmtpAsync(BuildMessage(model));
        }
        catch (Exception ex)
        {
            // Failures while building the message end here too, such as an address that
            // MailboxAddress.Parse rejects or an attachment file that cannot be read.
            return new MailResult(MailResultStatus.Error, ex.Message);
        }
    }

    private async Task<MailResult> SendSmtpAsync(MimeMessage message)
    {
        using var client = new SmtpClient();
        await ConnectAsync(client);
        var status = await AuthenticateAsync(client);
        // A refused sign-in returns without sending, with the status name as its message, e.g.
        // "NeedAuth".
        if (status != MailResultStatus.OK)
            return new MailResult(status, status.ToString());
        var response = await client.SendAsync(message);
        await client.DisconnectAsync(true);
        // The server's reply text and the MIME Message-Id go into the result.
        return new MailResult(MailResultStatus.OK, response, message.MessageId);
    }

    /// <summary>
    /// With UseSSL, MailKit's Auto picks implicit SSL or STARTTLS from the port and from what the
    /// server offers; None keeps the connection unencrypted.
    /// </summary>
    private Task ConnectAsync(SmtpClient client)
        => client.ConnectAsync(Settings.SMTPServer, Settings.SMTPPort, Settings.UseSSL ? SecureSocketOptions.Auto : SecureSocketOptions.None);

    private async Task<MailResultStatus> AuthenticateAsync(SmtpClient client)
    {
        // A server that asks for no sign-in, or an account without a user name, sends as it is.
        if (string.IsNullOrEmpty(Settings.Username) || !client.Capabilities.HasFlag(SmtpCapabilities.Authentication))
            return MailResultStatus.OK;
        // Only the XOAuth2 branch ignores this credential; it signs in with the user name and the
        // stored token instead.
        var credential = new NetworkCredential(Settings.Username, Settings.Password);
        try
        {
            // An AuthType that matches no case skips sign-in and still returns OK.
            switch (Settings.AuthType)
            {
                case EmailAuthType.Auto: await client.AuthenticateAsync(credential); break;
                case EmailAuthType.Plain: await client.AuthenticateAsync(new SaslMechanismPlain(credential)); break;
                case EmailAuthType.Login: await client.AuthenticateAsync(new SaslMechanismLogin(credential)); break;
                case EmailAuthType.NTLM: await client.AuthenticateAsync(new SaslMechanismNtlm(credential)); break;
                case EmailAuthType.ScramSHA256: await client.AuthenticateAsync(new SaslMechanismScramSha256(credential)); break;
                case EmailAuthType.ScramSHA1: await client.AuthenticateAsync(new SaslMechanismScramSha1(credential)); break;
                case EmailAuthType.DigestMD5: await client.AuthenticateAsync(new SaslMechanismDigestMd5(credential)); break;
                case EmailAuthType.CramMD5: await client.AuthenticateAsync(new SaslMechanismCramMd5(credential)); break;
                case EmailAuthType.XOAuth2:
                    // An XOAuth2 account with no token asks for sign-in without sending any
                    // credentials.
                    if (string.IsNullOrEmpty(Settings.RefreshToken))
                        return MailResultStatus.NeedAuth;
                    await client.AuthenticateAsync(new SaslMechanismOAuth2(Settings.Username, Settings.RefreshToken));
                    break;
            }
            return MailResultStatus.OK;
        }
        catch (AuthenticationException)
        {
            // A rejected token means signing in again, while a rejected password is a plain
            // failure; other exceptions go up to the caller's catch.
            return Settings.AuthType == EmailAuthType.XOAuth2 ? MailResultStatus.NeedAuth : MailResultStatus.RegularAuthenticationFailed;
        }
    }

    private async Task<MailResult> SendGmailAsync(MimeMessage message)
    {
        if (string.IsNullOrEmpty(Settings.RefreshToken))
            return new MailResult(MailResultStatus.NeedAuth, "Gmail sign-in needed", null, EmailProvider.Gmail);
        var flow = new GoogleAuthorizationCodeFlow(new GoogleAuthorizationCodeFlow.Initializer { ClientSecrets = new ClientSecrets { ClientId = GoogleClientId } });
        // The credential starts with only the refresh token, so the Google library fetches an
        // access token on first use, with Settings.Username as the user id.
        var credential = new UserCredential(flow, Settings.Username, new TokenResponse { RefreshToken = Settings.RefreshToken });
        using var gmail = new GmailService(new BaseClientService.Initializer { HttpClientInitializer = credential });
        using var raw = new MemoryStream();
        // The whole MIME message, attachments included, is written to memory before the upload.
        await message.WriteToAsync(raw);
        // The message goes as an RFC 822 upload, as the client's GmailHelper sends it.
        var response = await gmail.Users.Messages.Send(null, credential.UserId, raw, "message/rfc822").UploadAsync();
        // Only UploadStatus.Failed is an error; any other final upload status counts as sent.
        if (response.Status == Google.Apis.Upload.UploadStatus.Failed)
            return new MailResult(MailResultStatus.Error, response.Exception?.Message ?? string.Empty, null, EmailProvider.Gmail);
        return new MailResult(MailResultStatus.OK, string.Empty, message.MessageId, EmailProvider.Gmail);
    }

    private async Task<string?> MicrosoftTokenAsync(bool test)
    {
        var vmsid = Settings.ServiceProvider.GetRequiredService<IVMSID>();
        // Called without an auth code, unlike ProcessOAuthAccessCode; test is passed through
        // unchanged.
        var result = await vmsid.GetTokens(Settings.Username, vmsid.SendEmailScopes(), null, test);
        // An empty or missing access token becomes null, which both callers read as NeedAuth.
        return string.IsNullOrEmpty(result?.AccessToken) ? null : result.AccessToken;
    }

    private async Task<MailResult> SendGraphAsync(EmailModel model, bool test)
    {
        var token = await MicrosoftTokenAsync(test);
        if (token == null)
            return new MailResult(MailResultStatus.NeedAuth, "Microsoft sign-in needed", null, EmailProvider.Office365);
        // FixedToken gives this one token to every request the client makes, with no renewal
        // during the send.
        var graph = new GraphServiceClient(new BaseBearerTokenAuthenticationProvider(new FixedToken(token)));
        // A null address list makes Select throw, which SendAsync reports as Error.
        List<GraphModels.Recipient> Recipients(List<string> addresses)
            => addresses.Select(a => new GraphModels.Recipient { EmailAddress = new GraphModels.EmailAddress { Address = a } }).ToList();
        await graph.Me.SendMail.PostAsync(new SendMailPostRequestBody
        {
            SaveToSentItems = true,
            Message = new GraphModels.Message
            {
                Subject = model.Subject,
                Body = new GraphModels.ItemBody { ContentType = model.IsHtml ? GraphModels.BodyType.Html : GraphModels.BodyType.Text, Content = model.Body },
                ToRecipients = Recipients(model.ToEmailAddresses),
                CcRecipients = Recipients(model.CCEmailAddresses),
                BccRecipients = Recipients(model.BCCEmailAddresses),
                Attachments = model.EmailAttachments.Select(a => (GraphModels.Attachment)new GraphModels.FileAttachment
                {
                    // Graph uses this OData type to read the item as a file attachment with raw
                    // ContentBytes.
                    OdataType = "#microsoft.graph.fileAttachment",
                    Name = AttachmentName(a),
                    ContentBytes = AttachmentBytes(a),
                }).ToList(),
            }
        });
        // No message id is returned on this route, unlike SMTP and Gmail.
        return new MailResult(MailResultStatus.OK, string.Empty, null, EmailProvider.Office365);
    }

    private MimeMessage BuildMessage(EmailModel model)
    {
        var message = new MimeMessage();
        // Name and address fall back to the settings separately, e.g. a model with only SenderName
        // keeps that name with Settings.Username as the address.
        message.From.Add(new MailboxAddress(string.IsNullOrEmpty(model.SenderName) ? Settings.SenderName : model.SenderName,
            string.IsNullOrEmpty(model.SenderEmail) ? Settings.Username : model.SenderEmail));
        // MailboxAddress.Parse throws on a malformed address, which fails the whole send.
        message.To.AddRange(model.ToEmailAddresses.Select(MailboxAddress.Parse));
        message.Cc.AddRange(model.CCEmailAddresses.Select(MailboxAddress.Parse));
        message.Bcc.AddRange(model.BCCEmailAddresses.Select(MailboxAddress.Parse));
        message.Subject = model.Subject;
        var body = new BodyBuilder();
        if (model.IsHtml)
            body.HtmlBody = model.Body;
        else
            body.TextBody = model.Body;
        // Each attachment is read fully into memory before the message is built.
        foreach (var attachment in model.EmailAttachments)
            body.Attachments.Add(AttachmentName(attachment), AttachmentBytes(attachment));
        message.Body = body.ToMessageBody();
        return message;
    }

    /// <summary>
    /// Name wins; with no Name, the last path segment of File is used.
    /// </summary>
    private static string AttachmentName(EmailAttachment attachment)
        => string.IsNullOrEmpty(attachment.Name) ? Path.GetFileName(attachment.File) : attachment.Name;

    private static byte[] AttachmentBytes(EmailAttachment attachment)
    {
        // A stream is preferred over File. It is rewound and copied whole, so it must be seekable,
        // and it is left open for its owner.
        if (attachment.Stream == null)
            return File.ReadAllBytes(attachment.File);
        using var copy = new MemoryStream();
        attachment.Stream.Position = 0;
        attachment.Stream.CopyTo(copy);
        return copy.ToArray();
    }

    /// <summary>
    /// Supplies the one token for every request of the Graph client built in SendGraphAsync.
    /// </summary>
    private sealed class FixedToken(string token) : IAccessTokenProvider
    {
        public AllowedHostsValidator AllowedHostsValidator { get; } = new();

        public Task<string> GetAuthorizationTokenAsync(Uri uri, Dictionary<string, object>? additionalAuthenticationContext = null, CancellationToken cancellationToken = default)
            => Task.FromResult(token);
    }
}
