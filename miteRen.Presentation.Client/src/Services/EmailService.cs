/*
 * Sends e-mail through the application email service and, when a test of the configured account
 * returns SucceededBeforeOAuth, runs a browser-based OAuth sign-in for Gmail or Outlook 365.
 * SendEmail passes TestEmail to the underlying service as its test delegate and learns the outcome
 * through success and failure callbacks. TestEmail hands off to a provider-specific routine. That
 * routine opens the consent page, registers an encrypted request id with a relay at the redirect
 * host, waits for the caller's dialog, fetches the authorization code from the relay, exchanges it
 * for tokens, saves the token and tests again. ParametersLoader.EmailProvider decides the provider
 * at every step.
 */
using Microsoft.Maui.ApplicationModel;
using miteRen.Common;
using miteRen.Common.Enumerations;
using miteRen.Common.Enumerations.Email;
using miteRen.Common.Helpers;
using miteRen.Common.Interfaces;
using miteRen.Common.Models;
using miteRen.Common.Models.Email;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.Utils;
using miteRen.Core.Application.Client.Services.Email;
using miteRen.Logger.Interfaces;
using miteRen.Presentation.Client.Helpers;
using miteRen.Presentation.Client.Model.Email;
using RestSharp;
using System;
using System.Threading.Tasks;
using System.Web;

namespace miteRen.Presentation.Client.Services
{
    /// <summary>
    /// Wraps the core IEmailService for the client UI; EmailStatus is its only mutable state and
    /// only TestEmail writes it.
    /// </summary>
    public class EmailService
    {
        private readonly IEmailService SEmailService;
        private readonly ISDialogService DialogService;
        private readonly GeneratedLocalization.miteRen.Infrastructure.Client.ClientLocalizer Loc;
        private readonly GeneratedLocalization.miteRen.Common.Localization.CommonLocalizer CommonLoc;
        private readonly ILogger Logger;
        private readonly ICommonParametersLoader ParametersLoader;
        private readonly IVMSID VMSIDService;
        public EmailService(IEmailService emailService, ISDialogService dialogService, GeneratedLocalization.miteRen.Infrastructure.Client.ClientLocalizer loc, GeneratedLocalization.miteRen.Common.Localization.CommonLocalizer commonLoc, ILogger logger, ICommonParametersLoader parametersLoader, IVMSID vmsid)
        {
            SEmailService = emailService;
            DialogService = dialogService;
            Loc = loc;
            CommonLoc = commonLoc;
            Logger = logger;
            ParametersLoader = parametersLoader;
            VMSIDService = vmsid;
            EmailStatus = string.Empty;
        }
        /// <summary>
        /// Holds the text of the last test result that did not lead into OAuth; it stays empty
        /// until TestEmail returns such a result.
        /// </summary>
        public string EmailStatus { get; set; }
        /// <summary>
        /// Returns true only when the success callback has run by the time SendMailDirectAsync's
        /// await completes. Any exception is logged, reported through SendingFailed and turned into
        /// false. ShowOAuthDialog is not called here but passed on inside the TestEmail delegate,
        /// so an OAuth flow can start from within the send.
        /// </summary>
        public async Task<bool> SendEmail(EmailModel EmailModel, Func<Task<bool>> ShowOAuthDialog, Action? SendingSuccessful = null, Action<string>? SendingFailed = null)
        {
            bool sent = false;
            try
            {
                // For any provider other than Default, the OAuth access code for the sender
                // address is processed first; both branches then send with identical callbacks.
                if (ParametersLoader.EmailProvider != EmailProvider.Default)
                {
                    await SEmailService.ProcessOAuthAccessCode(EmailModel.SenderEmail, null, ParametersLoader.EmailProvider);
                    await SEmailService.SendMailDirectAsync(EmailModel, () => TestEmail(ShowOAuthDialog), () =>
                    {
                        // The closure captures the flag, and it is read only after the send call
                        // returns.
                        sent = true;
                        SendingSuccessful?.Invoke();
                    }, (message) =>
                    {
                        sent = false;
                        Logger.AddToLog("Email", message, Common.Enumerations.LogType.Exception);
                        SendingFailed?.Invoke(message);
                    }, false);
                }
                else
                {
                    await SEmailService.SendMailDirectAsync(EmailModel, () => TestEmail(ShowOAuthDialog), () =>
                    {
                        sent = true;
                        SendingSuccessful?.Invoke();
                    }, (message) =>
                    {
                        sent = false;
                        Logger.AddToLog("Email", message, Common.Enumerations.LogType.Exception);
                        SendingFailed?.Invoke(message);
                    }, false);
                }
                return sent;
            }
            catch (Exception ex)
            {
                Logger.AddToLog("Email", ex.Message, Common.Enumerations.LogType.Exception);
                SendingFailed?.Invoke(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns the service's test result unchanged unless it is SucceededBeforeOAuth, in which
        /// case the provider's OAuth flow runs and its result is returned instead. A provider with
        /// no OAuth flow calls SendingFailed and yields RegularAuthenticationFailed.
        /// </summary>
        public async Task<MailResultStatus?> TestEmail(Func<Task<bool>> ShowDialog, Action? SendingFailed = null)
        {
            MailResultStatus? authenticated = await SEmailService.TestEmailAsync(null, SendingFailed);
            if (authenticated == MailResultStatus.SucceededBeforeOAuth)
            {
                switch (ParametersLoader.EmailProvider)
                {
                    case EmailProvider.Gmail:
                        return await AuthenticateGmail(ShowDialog);
                    case EmailProvider.Outlook365:
                        return await AuthenticateOffice365(ShowDialog);
                    default:
                        SendingFailed?.Invoke();
                        return MailResultStatus.RegularAuthenticationFailed;
                }
            }
            // Nullable ToString gives an empty string when the result is null, so EmailStatus
            // becomes empty in that case.
            EmailStatus = authenticated.ToString() ?? string.Empty;
            return authenticated;
        }
        /// <summary>
        /// Returns SucceededBeforeOAuth if the dialog result is not true. On true, it saves the
        /// refresh token and recurses into TestEmail, which starts another round if the test still
        /// reports SucceededBeforeOAuth.
        /// </summary>
        private async Task<MailResultStatus?> AuthenticateGmail(Func<Task<bool>> ShowDialog)
        {
            // RandomId is sent as the OAuth state value and, encrypted, in both the AddId and
            // GetCode requests to the relay.
            string RandomId = GuidHelper.GetUUID();
            string ClientId = "<GOOGLE_CLIENT_ID>";
            string GmailAddress = await SEmailService.GetUsername();
            string redirectURI = $"https://auth.vendor.example/GAuth/";

            Uri URL = new($"https://accounts.google.com/o/oauth2/auth?" +
                $"client_id={ClientId}&" +
                $"redirect_uri={HttpUtility.UrlEncode(redirectURI+"Code")}&" +
                $"scope={HttpUtility.UrlEncode("https://www.googleapis.com/auth/userinfo.email " +
                "https://www.googleapis.com/auth/userinfo.profile " +
                "https://www.googleapis.com/auth/gmail.send")}&" +
                $"access_type=offline&response_type=code&prompt=consent&" +
                $"state={RandomId}&login_hint={HttpUtility.UrlEncode(GmailAddress)}");
            // The consent page opens before the id is registered with the relay; the code is
            // fetched only after the dialog returns true.
            await Browser.Default.OpenAsync(URL, new BrowserLaunchOptions { LaunchMode = BrowserLaunchMode.SystemPreferred, TitleMode = BrowserTitleMode.Hide });

            // The relay base is the redirect URI itself, so AddId, GetCode and the browser's Code
            // endpoint sit under the same path.
            var options = new RestClientOptions(redirectURI);
            var client = new RestClient(options);
              
            var addIdRequest = new RestRequest("AddId");
            // Each encryption draws its own salt, returned through out, so every id is sent with
            // its matching salt; GetCode below encrypts the same RandomId again with a fresh salt.
            addIdRequest.AddQueryParameter("id", EncryptionHelper.EncryptTextRandomSalt(RandomId,AuthKeyPhrase(),out byte[] salt), true);
            addIdRequest.AddQueryParameter("salt", Convert.ToBase64String(salt) , true);
            addIdRequest.AddQueryParameter("origin", $"desktop://desktop/", true);

            var getCodeRequest = new RestRequest("GetCode");
            getCodeRequest.AddQueryParameter("id", EncryptionHelper.EncryptTextRandomSalt(RandomId, AuthKeyPhrase(),out byte[] salt2), true);
            getCodeRequest.AddQueryParameter("salt", Convert.ToBase64String(salt2), true);
            // Only AddId is sent at this point; an unsuccessful response throws a localized
            // UserFriendlyException before the dialog is shown.
            var response = client.Get(addIdRequest);

            if (!response.IsSuccessful)
                throw new UserFriendlyException("OAuth error", Loc.GetEmailErrorOAuth());

            var CodePrompt = await ShowDialog();
            if (CodePrompt==true)
            {
                // A null response or any status other than Success throws; otherwise Data is taken
                // as the authorization code, or an empty string if Data is null.
                var authStatus = client.Get<WebResponseModel>(getCodeRequest);
                if (authStatus == null || authStatus.Status != WebResponseStatus.Success)
                    throw new UserFriendlyException("OAuth error", Loc.GetEmailErrorOAuth());
                string codeFrom = authStatus.Data?.ToString() ?? string.Empty;
                UserCredentialAndInfo? GmailCredentials = await GoogleHelper.GetTokens(GmailAddress, null, codeFrom);
                SEmailService.SaveRefreshToken(GmailCredentials.Credential?.Token.RefreshToken);
                return await TestEmail(ShowDialog);
            }
            return MailResultStatus.SucceededBeforeOAuth;
        }
        /// <summary>
        /// Follows the same relay flow as AuthenticateGmail against the Microsoft identity
        /// endpoint, with prompt=select_account and response_mode=query. The code exchange goes
        /// through VMSIDService with its send-mail scopes.
        /// </summary>
        private async Task<MailResultStatus?> AuthenticateOffice365(Func<Task<bool>> ShowDialog)
        {
            string RandomId = GuidHelper.GetUUID();
            string ClientId = "<MICROSOFT_CLIENT_ID>";
            string MicrosoftAddress = await SEmailService.GetUsername();
            string redirectURI = $"https://auth.vendor.example/MAuth/";

            Uri URL = new($"https://login.microsoftonline.com/common/oauth2/v2.0/authorize?" +
                $"client_id={ClientId}&" +
                $"redirect_uri={HttpUtility.UrlEncode(redirectURI + "Code")}&" +
                $"scope={HttpUtility.UrlEncode("openid profile offline_access email https://graph.microsoft.com/Mail.Send")}&" +
                $"response_type=code&response_mode=query&prompt=select_account&" +                    
                $"state={RandomId}&login_hint={HttpUtility.UrlEncode(MicrosoftAddress)}");
            await Browser.Default.OpenAsync(URL, new BrowserLaunchOptions { LaunchMode = BrowserLaunchMode.SystemPreferred, TitleMode = BrowserTitleMode.Hide });

            var options = new RestClientOptions(redirectURI);
            var client = new RestClient(options);

            var addIdRequest = new RestRequest("AddId");
            addIdRequest.AddQueryParameter("id", EncryptionHelper.EncryptTextRandomSalt(RandomId, AuthKeyPhrase(), out byte[] salt), true);
            addIdRequest.AddQueryParameter("salt", Convert.ToBase64String(salt), true);
            addIdRequest.AddQueryParameter("origin", $"desktop://desktop/", true);

            var getCodeRequest = new RestRequest("GetCode");
            getCodeRequest.AddQueryParameter("id", EncryptionHelper.EncryptTextRandomSalt(RandomId, AuthKeyPhrase(), out byte[] salt2), true);
            getCodeRequest.AddQueryParameter("salt", Convert.ToBase64String(salt2), true);
            var response = client.Get(addIdRequest);

            if (!response.IsSuccessful)
                throw new UserFriendlyException("OAuth error", Loc.GetEmailErrorOAuth());

            var CodePrompt = await ShowDialog();
            if (CodePrompt == true)
            {
                var authStatus = client.Get<WebResponseModel>(getCodeRequest);
                if (authStatus == null || authStatus.Status != WebResponseStatus.Success)
                    throw new UserFriendlyException("OAuth error", Loc.GetEmailErrorOAuth());
                string codeFrom = authStatus.Data?.ToString() ?? string.Empty;
                var result = await VMSIDService.GetTokens(MicrosoftAddress, VMSIDService.SendEmailScopes(), codeFrom, false);
                SEmailService.SaveRefreshToken(result?.AccessToken);
                 
                return await TestEmail(ShowDialog);
            }
            return MailResultStatus.SucceededBeforeOAuth;
        }

        /// <summary>
        /// Builds the key phrase by interleaving two character arrays, with part1 in the even slots
        /// and part2 in the odd slots. For example, "abc" and "xy" give a five-slot array filled a,
        /// x, b, y, c, so the result is "axbyc". The loop runs over part1's length, and part2 fills
        /// a slot only while it still has a character at that index.
        /// </summary>
        private static string AuthKeyPhrase()
        {
            char[] part1 = "<KEY_PART_1>".ToCharArray();
            char[] part2 = "<KEY_PART_2>".ToCharArray();

            char[] result = new char[part1.Length + part2.Length];  
            for(int i=0;i<part1.Length;i++)
            {
                result[i*2] = part1[i];
                if (part2.Length > i) result[i*2 + 1] = part2[i];
            }
            return new string(result);
        }
    }
}
