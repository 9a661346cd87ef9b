using EmailAttachment = miteRen.Common.Models.Email.EmailAttachment;
using System.Net;
using System.Net.Sockets;
using MimeKit;
using miteRen.Common.Enumerations.Email;
using miteRen.Common.Models.Email;
using miteRen.Core.Application.Client.Services.Email;
using SmtpStandIn;

namespace Email.Tests;

public sealed class EmailServiceTests : IAsyncLifetime
{
    private readonly string folder = Path.Combine(Path.GetTempPath(), "email-tests-" + Guid.NewGuid().ToString("N"));
    private SmtpStandInServer smtp = null!;

    public async Task InitializeAsync()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        smtp = new SmtpStandInServer(port, Path.Combine(folder, "mail"));
        await smtp.StartAsync();
    }

    public Task DisposeAsync()
    {
        smtp.Stop();
        // Recursively deletes the whole folder, including both outboxes and the PDF.
        Directory.Delete(folder, true);
        return Task.CompletedTask;
    }

    /// <summary>The shop's mail settings as the program loads them from its parameters.</summary>
    private sealed class Settings : IEmailSettingsLoader
    {
        public string SMTPServer { get; set; } = "127.0.0.1";
        public int SMTPPort { get; set; }
        public string Username { get; set; } = "shop@example.test";
        public string SenderName { get; set; } = "Shop";
        public EmailAuthType AuthType { get; set; }
        public string Password { get; set; } = string.Empty;
        public EmailProvider EmailProvider { get; set; }
        public string RefreshToken { get; set; } = string.Empty;
        public bool UseSSL { get; set; }
        public IServiceProvider ServiceProvider { get; set; } = null!;
        public void LoadSettings() { }
        /// <summary>
        /// Keeps the saved token so the test can check that it reached the settings.
        /// </summary>
        public void SaveRefreshToken(string RefreshToken) => this.RefreshToken = RefreshToken;
    }

    [Fact]
    public async Task Document_sent_over_SMTP_arrives_with_its_PDF_attached()
    {
        var pdf = Path.Combine(folder, "Invoice-2026-15.pdf");
        // A minimal PDF is written to disk so the attachment can be compared byte for byte.
        var pdfBytes = "%PDF-1.4\n1 0 obj <<>> endobj\ntrailer <<>>\n%%EOF\n"u8.ToArray();
        File.WriteAllBytes(pdf, pdfBytes);
        IEmailService service = new EmailService(new Settings { SMTPPort = smtp.Port });
        var model = new EmailModel
        {
            SenderEmail = "shop@example.test",
            ToEmailAddresses = ["customer@example.test"],
            Subject = "Invoice 2026-15",
            Body = "Your invoice is attached.",
            EmailAttachments = [new EmailAttachment { File = pdf, Name = "Invoice-2026-15.pdf" }],
        };

        // The call 008's EmailService makes for an account on its own server.
        bool sent = false;
        string? failure = null;
        // The status callback returns OK without any sign-in. The success callback sets sent, and
        // the failure callback records the message.
        await service.SendMailDirectAsync(model, () => Task.FromResult<MailResultStatus?>(MailResultStatus.OK),
            () => sent = true, message => failure = message, false);

        Assert.Null(failure);
        Assert.True(sent);
        var received = MimeMessage.Load(Assert.Single(Directory.GetFiles(smtp.Folder, "*.eml")));
        Assert.Equal("customer@example.test", Assert.Single(received.To.Mailboxes).Address);
        Assert.Equal("Invoice 2026-15", received.Subject);
        var attachment = Assert.IsType<MimePart>(Assert.Single(received.Attachments));
        Assert.Equal("Invoice-2026-15.pdf", attachment.FileName);
        Assert.Equal("application/pdf", attachment.ContentType.MimeType);
        using var content = new MemoryStream();
        // DecodeTo undoes the attachment's transfer encoding and gives the raw bytes to compare.
        attachment.Content.DecodeTo(content);
        Assert.Equal(pdfBytes, content.ToArray());
    }

    [Fact]
    public async Task Gmail_account_without_a_token_signs_in_first_then_sends()
    {
        Environment.SetEnvironmentVariable("GMAIL_STANDIN_OUTBOX", Path.Combine(folder, "gmail"));
        var settings = new Settings { EmailProvider = EmailProvider.Gmail, Username = "shop@gmail.test" };
        IEmailService service = new EmailService(settings);
        var signIns = 0;
        bool sent = false;
        // The settings hold no refresh token, and the assertions require the sign-in callback to
        // run exactly once before the message goes out.
        await service.SendMailDirectAsync(new EmailModel { ToEmailAddresses = ["customer@example.test"], Subject = "Receipt" },
            () =>
            {
                // What 008's sign-in does once the user consents: the token is saved, the account tests OK.
                signIns++;
                // Saving through the service writes into the settings object, as the final
                // assertion checks.
                service.SaveRefreshToken("token-from-consent");
                return service.TestEmailAsync();
            },
            () => sent = true, _ => { }, false);

        Assert.Equal(1, signIns);
        Assert.True(sent);
        Assert.Equal("token-from-consent", settings.RefreshToken);
        var received = MimeMessage.Load(Assert.Single(Directory.GetFiles(Path.Combine(folder, "gmail"))));
        Assert.Equal("Receipt", received.Subject);
    }

    [Fact]
    public async Task Unreachable_server_reports_the_failure_instead_of_success()
    {
        smtp.Stop();
        IEmailService service = new EmailService(new Settings { SMTPPort = smtp.Port });
        bool sent = false;
        string? failure = null;
        // With the server stopped the connection fails, so the failure callback must receive a
        // message and the success callback must not run.
        await service.SendMailDirectAsync(new EmailModel { ToEmailAddresses = ["customer@example.test"] }, null!,
            () => sent = true, message => failure = message, false);

        Assert.False(sent);
        Assert.False(string.IsNullOrEmpty(failure));
        // A later test of the same settings also reports Error.
        Assert.Equal(MailResultStatus.Error, await service.TestEmailAsync());
    }
}
