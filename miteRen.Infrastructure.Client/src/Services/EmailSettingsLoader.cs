/*
 * Loads SMTP email settings from name/value rows in the Parameter table into its properties, and
 * writes a refresh token back to that table. LoadSettings has to run before the properties hold
 * stored values; until then the strings are empty, RefreshToken is null and the other properties
 * keep their defaults. SaveRefreshToken updates the existing row or inserts a new one, saves, and
 * then sends a SaveParameterCommand through MediatR that carries the saved row.
 */
using MediatR;
using Microsoft.EntityFrameworkCore;
using miteRen.Common.Enumerations.Email;
using miteRen.Common.Helpers;
using miteRen.Core.Application.Client.Features.RPC.Parameters.Commands;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Application.Client.Services.Email;
using miteRen.Infrastructure.Client.Persistence.App;
using System;
using System.Linq;

namespace miteRen.Infrastructure.Client.Services;

public class EmailSettingsLoader : IEmailSettingsLoader
{
    private readonly IPosAppContext AppContext;
    private readonly IMediator Mediator;
    public EmailSettingsLoader(IServiceProvider serviceProvider, IPosDbContextFactory dbFactory, IPosAppContext appContext, IMediator mediator)
    {
        ServiceProvider = serviceProvider;
        DbFactory = dbFactory;
        AppContext = appContext;
        Mediator = mediator;
    }

    private IPosDbContextFactory DbFactory { get; }

    public string SMTPServer { get; set; } = String.Empty;
    public int SMTPPort { get; set; }
    public string Username { get; set; } = String.Empty;
    public string SenderName { get; set; } = String.Empty;
    public string Password { get; set; } = String.Empty;
    public EmailAuthType AuthType { get; set; }
    public EmailProvider EmailProvider { get; set; }
    public bool UseSSL { get; set; }
    public IServiceProvider ServiceProvider { get; set; }
    public string RefreshToken { get; set; }

    public void LoadSettings()
    {
        using (var context = DbFactory.CreateDbContext())
        {
            // The no-tracking query is reused for each setting, and every lookup takes the first
            // row whose Name matches exactly.
            var query = context.Parameter.AsNoTracking();
            SMTPServer = query.Where(f => f.Name.Equals("SMTPServer")).Select(s => s.Value).FirstOrDefault() ?? string.Empty;
            // Convert.ToInt32 turns a null string into 0, so a missing SMTPPort row gives port 0,
            // while non-numeric text throws FormatException.
            SMTPPort = Convert.ToInt32(query.Where(f => f.Name.Equals("SMTPPort")).Select(s => s.Value).FirstOrDefault());
            Username = query.Where(f => f.Name.Equals("Username")).Select(s => s.Value).FirstOrDefault() ?? string.Empty;
            SenderName = query.Where(f => f.Name.Equals("SenderName")).Select(s => s.Value).FirstOrDefault() ?? string.Empty;
            // A missing AuthType row also becomes 0, which is then cast to EmailAuthType.
            AuthType = (EmailAuthType)Convert.ToInt32(query.Where(f => f.Name.Equals("AuthType")).Select(s => s.Value).FirstOrDefault());
            // The stored value is encrypted and is decrypted here with the common key phrase; a
            // missing row passes an empty string.
            Password = EncryptionHelper.DecryptText(query.Where(f => f.Name.Equals("Password")).Select(s => s.Value).FirstOrDefault() ?? string.Empty, EncryptionHelper.CommonKeyPhrase());
            EmailProvider = (EmailProvider)Convert.ToInt32(query.Where(f => f.Name.Equals("EmailProvider")).Select(s => s.Value).FirstOrDefault());
            // Convert.ToBoolean accepts "True" or "False" in any case, turns null into false, and
            // throws FormatException on other text.
            UseSSL = Convert.ToBoolean(query.Where(f => f.Name.Equals("UseSSL")).Select(s => s.Value).FirstOrDefault());
            // There is no empty-string fallback here, so a missing row leaves RefreshToken null.
            RefreshToken = query.Where(f => f.Name.Equals("RefreshToken")).Select(s => s.Value).FirstOrDefault();
        }
    }

    public void SaveRefreshToken(string RefreshToken)
    {
        using (var context = DbFactory.CreateDbContext())
        {
            // This query is tracked, so changing Value on the returned entity is picked up by
            // SaveChanges.
            var query = context.Parameter.Where(f => f.Name.Equals("RefreshToken"));
            var parameter = query.FirstOrDefault();

            if (parameter is not null)
            {
                // A null token is stored as an empty string, both here and in a new row.
                parameter.Value = RefreshToken ?? String.Empty;
            }
            else
            {
                // A new row is tied to the current POS device's premise, company and device ids,
                // and each one becomes empty when there is no current device.
                parameter = new()
                {
                    Id = miteRen.Common.Utils.GuidHelper.GetUUID(),
                    Name = "RefreshToken",
                    Value = RefreshToken ?? String.Empty,
                    BuisnessPremiseId = AppContext.CurrentPosDevice?.BusinessPremiseID ?? String.Empty,
                    CompanyId = AppContext.CurrentPosDevice?.CompanyID ?? String.Empty,
                    ElectronicDeviceId = AppContext.CurrentPosDevice?.ElectronicDeviceID ?? String.Empty,
                };
                context.Parameter.Add(parameter);
            }

            context.SaveChanges();

            var cmd = new SaveParameterCommand { Parameter = parameter };
            // The command is sent only after SaveChanges succeeds; if saving throws, nothing is
            // sent.
            Mediator.Send(cmd);
        }
    }
}
