/*
 * Obtains Google OAuth credentials for a user in one of three ways: reusing a cached unexpired
 * token, refreshing from a refresh token, or exchanging an authorization code. New credentials are
 * cached under "username#email" in a main store, or in a test store when test is set.
 * ValidateToken later promotes a test credential whose refresh token matches, and ClearToken drops
 * both entries. GetUserInfo supplies the Google id and email used to key each stored credential.
 */
using Google.Apis.Auth.OAuth2;
using Google.Apis.Auth.OAuth2.Flows;
using Google.Apis.Auth.OAuth2.Responses;
using Google.Apis.Gmail.v1;
using Google.Apis.Gmail.v1.Data;
using Google.Apis.Oauth2.v2.Data;
using Google.Apis.Services;
using Google.Apis.Util.Store;
using miteRen.Common.Helpers;
using miteRen.Presentation.Client.Model.Email;
using System.Text;
using Google.Apis.Requests;

namespace miteRen.Presentation.Client.Helpers;

public static class GoogleHelper
{
    public const string baseURI = "https://auth.posvendor.example/GAuth/";
    
    /// <summary>
    /// Client secrets JSON in encrypted form, which GetTokens decrypts only when the caller passes
    /// no JSON.
    /// </summary>
    private const string zenmerex_win_client = "ENCRYPTED_CLIENT_SECRETS_PLACEHOLDER";
    public const string zenmerex_win_client_id = "YOUR_CLIENT_ID.apps.googleusercontent.com";

    /// <summary>
    /// Entries are written with the account's lowercased email after '#', but lookups use the
    /// lowercased username there, so a lookup hits only when the username lowercases to that email.
    /// </summary>
    public static Dictionary<string, UserCredential> TokenStorage = new Dictionary<string, UserCredential>();
    /// <summary>
    /// Holds credentials from test calls until ValidateToken promotes them, ClearToken removes
    /// them, or a non-test GetTokens for the same username purges them.
    /// </summary>
    public static Dictionary<string, UserCredential> TestTokenStorage = new Dictionary<string, UserCredential>();

    /// <summary>
    /// Returns a null credential and null info when there is no cache hit and both refreshToken and
    /// code are blank, or when the refresh is rejected.
    /// </summary>
    public static async Task<UserCredentialAndInfo> GetTokens(string username, string refreshToken, string code, string clientSecretsJson = null, bool test = false)
    {
        if (string.IsNullOrEmpty(clientSecretsJson))
            clientSecretsJson = EncryptionHelper.DecryptText(zenmerex_win_client, EncryptionHelper.CommonKeyPhrase(), null);

        GoogleAuthorizationCodeFlow.Initializer initializer;
        using (var stream = new System.IO.MemoryStream(Encoding.UTF8.GetBytes(clientSecretsJson)))
        {
            stream.Position = 0;
            var secrets = GoogleClientSecrets.FromStream(stream);
            initializer = new GoogleAuthorizationCodeFlow.Initializer
            {
                ClientSecrets = secrets.Secrets
            };
        }
        Userinfo info = null;
        UserCredential credential = null;
        try
        {
            // Only the main store is checked, and a hit returns null info, so callers cannot count
            // on info being set.
            if (!string.IsNullOrEmpty(username) && TokenStorage.TryGetValue($"{username}#{username?.ToLower()}", out credential) && !credential.Token.IsExpired(Google.Apis.Util.SystemClock.Default))
            {
                return new UserCredentialAndInfo(credential, null);
            }
            var flow = new GoogleAuthorizationCodeFlow(initializer);
            if (!string.IsNullOrWhiteSpace(refreshToken))
            {
                // credential is the expired cached entry or null here, because TryGetValue clears
                // the out value on a miss.
                credential = await RefreshToken(credential, refreshToken, flow);
                if (credential != null)
                {
                    info = await GetUserInfo(credential);
                    // Rebuilt so the credential's user id is the Google account id rather than the
                    // placeholder "user".
                    credential = new UserCredential(flow, info.Id, credential.Token);
                    if (test)
                    {
                        TestTokenStorage[$"{username}#{info.Email.ToLower()}"] = credential;
                    }
                    else
                    {
                        TokenStorage[$"{username}#{info.Email.ToLower()}"] = credential;
                    }
                }
            }
            else if (!string.IsNullOrWhiteSpace(code))
            {
                // OAuth 2.0 requires the redirect URI sent with the code to equal the one used
                // when the code was issued.
                var tokenResponse = await flow.ExchangeCodeForTokenAsync("user", code, "https://auth.posvendor.example/GAuth/Code", CancellationToken.None);
                credential = new UserCredential(flow, "user", tokenResponse);
                info = await GetUserInfo(credential);

                credential = new UserCredential(flow, info.Id, tokenResponse);
                if (test)
                {
                    TestTokenStorage[$"{username}#{info.Email.ToLower()}"] = credential;
                }
                else
                {
                    TokenStorage[$"{username}#{info.Email.ToLower()}"] = credential;
                }
            }
            return new UserCredentialAndInfo(credential, info);
        }
        finally
        {
            // Runs on every exit, including exceptions. A non-test call discards all pending test
            // credentials for that username, whatever email they carry.
            if (test == false && !string.IsNullOrEmpty(username))
            {
                foreach (var key in TestTokenStorage.Keys.ToList())
                {
                    if (key.StartsWith($"{username}#"))
                        TestTokenStorage.Remove(key);
                }
            }
        }
    }
    /// <summary>
    /// Sets the refresh token on the given credential, or on a new one with an empty token, then
    /// requests a fresh access token. Errors other than invalid_grant and invalid_request
    /// propagate.
    /// </summary>
    public static async Task<UserCredential?> RefreshToken(UserCredential credential, string refreshToken, GoogleAuthorizationCodeFlow flow)
    {
        var result = credential;
        try
        {
            result ??= new UserCredential(flow, "user", new TokenResponse());
            result.Token.RefreshToken = refreshToken;

            await result.RefreshTokenAsync(CancellationToken.None);
        }
        catch (TokenResponseException ex) when (ex.Error.Error == "invalid_grant" || ex.Error.Error == "invalid_request")
        {
            // && binds before ||, so invalid_request always yields null. invalid_grant yields null
            // only when no credential was passed; otherwise the passed credential is returned
            // unrefreshed.
            if (credential == null && ex.Error.Error == "invalid_grant" || ex.Error.Error == "invalid_request")
            {
                result = null;
            }
        }
        return result;
    }

    public static async Task<Userinfo?> GetUserInfo(UserCredential credential)
    {
        using var service = new Google.Apis.Oauth2.v2.Oauth2Service(new BaseClientService.Initializer
        {
            HttpClientInitializer = credential
        });
        return await service.Userinfo.Get().ExecuteAsync();
    }

    /// <summary>
    /// The test entry is removed in every case, and copied into TokenStorage only when its refresh
    /// token matches.
    /// </summary>
    public static void ValidateToken(string username, string refreshToken)
    {

        if (TestTokenStorage.TryGetValue($"{username}#{username?.ToLower()}", out var cred))
        {
            if (cred.Token.RefreshToken == refreshToken)
            {
                TokenStorage[$"{username}#{username?.ToLower()}"] = cred;
            }
            TestTokenStorage.Remove($"{username}#{username?.ToLower()}");
        }


    }

    public static void ClearToken(string username)
    {
        TokenStorage.Remove($"{username}#{username?.ToLower()}");
        TestTokenStorage.Remove($"{username}#{username?.ToLower()}");
    }
}
