/*
 * Sends a Slovenian invoice signed with a certificate that becomes valid only tomorrow through the
 * FURS signing chain and checks the refusal. Fiscalise adds the certificate to the current user's
 * personal store, wires the services around it, fiscalises one invoice and removes the certificate
 * again in finally, even when the call throws. It also returns the FURSService, because the
 * refusal's error code is read from that instance.
 */
using miteRen.Device.Common.Services;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Cashier;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.FURS.Model;
using miteRen.Core.Application.Client.Features.FURS.Services;
using miteRen.Core.Application.Client.Features.Parameter.DTOs;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.DTOs;
using miteRen.Core.Application.Client.Services;
using miteRen.Infrastructure.Client.Services;
using miteRen.Logger.Interfaces;

namespace Fiscal.Tests;

/// <summary>
/// A Slovenian invoice signed with a certificate that is not valid yet, through the program's
/// SloveneFiscalizationService, FURSService, JWTService and ZOIGenerator to the FURS stand-in, which
/// refuses it (the accepted path is SloveneFiscalizationTests). FURSService finds the company
/// certificate in the current user's "My" store by the device's alias (its serial number).
/// </summary>
[Collection(nameof(StandIns))]
public class FursServiceTests
{
    static async Task<(InvoiceDto Invoice, FiscalizationResult Result, FURSService Furs)> Fiscalise(X509Certificate2 cert)
    {
        // The store is opened for writing because the certificate is added here and removed in
        // finally.
        using var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
        store.Open(OpenFlags.ReadWrite);
        store.Add(cert);
        try
        {
            var device = new PosDeviceConfigurationItemDto { CompanyID = "c1", VATNumber = "12345678", CertificateAliasID = cert.SerialNumber };
            var context = Fake<IPosAppContext>.With(new() { ["get_HasContext"] = _ => true, ["get_CurrentPosDevice"] = _ => device });
            // Every alias lookup answers "company", the name under which the certificate is put in
            // the cache just below, so JWTService and ZOIGenerator sign with it.
            var alias = Fake<ICertificateAliasProvider>.With(new() { ["GetFURSCertificateAlias"] = _ => "company" });
            var cache = new CertificateCacheService();
            cache.SetCertificate(cert, "company", false);
            // The parameters loader answers only LoadSettings, with default settings.
            var furs = new FURSService(new JWTService(new SignatureServiceWindows(), alias, cache), alias, null!, context, null!,
                Fake<ICommonParametersLoader>.With(new() { ["LoadSettings"] = _ => Task.FromResult(new CommonParamModel()) }));
            var company = JsonSerializer.Serialize(new CompanyInfoDto { VATNumber = "12345678" });
            var slovene = new SloveneFiscalizationService(context,
                Fake<IParameterService>.With(new() { ["GetParameterAsync"] = _ => Task.FromResult(new ParameterDto { Value = company }) }),
                furs,
                Fake<ICashierService>.With(new() { ["GetCashier"] = _ => Task.FromResult(new CashierDto { Name = "Ana", VatNumber = "87654321" }) }),
                Fake<IVATRateProvider>.With([]),
                Fake<IFURSLogService>.With(new() { ["AddFURSLog"] = _ => Task.FromResult(true) }),
                new ZOIGenerator(new SignatureServiceWindows(), alias, cache), alias,
                Fake<ILogger>.With(new() { ["AddToLog"] = _ => null }));

            // The item amounts agree: a 10.00 base plus 22% VAT of 2.20 gives the 12.20 value.
            var invoice = new InvoiceDto
            {
                IssueDateTime = DateTime.Now, InvoiceNumber = 7, InternalInvoiceNumber = "7", Year = DateTime.Now.Year,
                BusinessPremiseId = "PP1", ElectronicDeviceId = "B1", CashierId = "k1",
                Items = [new InvoiceItemDto { Quantity = 1, Value = 12.2m, BaseValue = 12.2m, VATBase = 10m, VATRate = 22m, VATAmount = 2.2m, VATRateId = "S" }],
            };
            return (invoice, await slovene.FiscalizeInvoice(invoice), furs);
        }
        finally
        {
            store.Remove(cert);
        }
    }

    [Fact]
    public async Task CertificateNotYetValidIsRefusedAndLeavesInvoiceUnfiscalised()
    {
        var (invoice, result, furs) = await Fiscalise(TestCompany.Certificate("CN=New d.o.o., C=SI", DateTimeOffset.UtcNow.AddDays(1)));

        Assert.False(result.IsOk);
        // The refusal's error code is read from the FURSService instance, not from the result.
        Assert.False(string.IsNullOrEmpty(furs.ErrorCode));
        Assert.Equal("", invoice.EOR);
        Assert.NotEqual(FiscalizationState.Fiscalized, invoice.VATConfirmationStatus);
    }
}
