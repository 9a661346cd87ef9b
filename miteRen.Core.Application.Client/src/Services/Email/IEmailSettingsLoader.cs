/*
 * Email sending settings with load and refresh-token save operations, plus two derived provider
 * flags.
 */
using miteRen.Common.Enumerations.Email;
using System;

namespace miteRen.Core.Application.Client.Services.Email;

public interface IEmailSettingsLoader
{
    /// <summary>
    /// True for the Gmail provider, or for an SMTP host ending in gmail.com (any case) with
    /// XOAuth2. A null SMTPServer makes the host test false.
    /// </summary>
    public bool UseGmailAPI => EmailProvider == EmailProvider.Gmail || (SMTPServer?.ToLower().EndsWith("gmail.com") == true && AuthType == EmailAuthType.XOAuth2);
    /// <summary>
    /// True for the Office365 provider, or for an office365.com host with XOAuth2.
    /// </summary>
    public bool UseMSID => EmailProvider == EmailProvider.Office365 || (SMTPServer?.ToLower().EndsWith("office365.com") == true && AuthType == EmailAuthType.XOAuth2);

    string SMTPServer { get; set; }
    int SMTPPort { get; set; }
    string Username { get; set; }
    string SenderName { get; set; }
    EmailAuthType AuthType { get; set; }
    string Password { get; set; }
    EmailProvider EmailProvider { get; set; }
    string RefreshToken { get; set; }
    bool UseSSL { get; set; }
    IServiceProvider ServiceProvider { get; set; }

    void LoadSettings();
    void SaveRefreshToken(string RefreshToken);

}
