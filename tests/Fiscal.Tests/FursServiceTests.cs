using System.Security.Cryptography.X509Certificates;
using miteRen.Common.Interfaces;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.FURS.Model;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.DTOs;
using miteRen.Core.Application.Client.Services;
using miteRen.Infrastructure.Client.Services;

namespace Fiscal.Tests;

/// <summary>
/// A Slovenian invoice through the program's FURSService and JWTService to the FURS stand-in: the
/// company certificate is found in the current user's "My" store by the device's alias (serial
/// number), as FURSService.GetCert looks it up.
/// </summary>
[Collection(nameof(StandIns))]
public class FursServiceTests
{
    static async Task<(InvResp Response, FURSService Furs)> Fiscalise(X509Certificate2 cert)
    {
        using var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
        store.Open(OpenFlags.ReadWrite);
        store.Add(cert);
        try
        {
            var device = new PosDeviceConfigurationItemDto { VATNumber = "12345678", CertificateAliasID = cert.SerialNumber };
            var alias = Fake<ICertificateAliasProvider>.With(new() { ["GetFURSCertificateAlias"] = _ => "company" });
            var cache = new CertificateCacheService();
            var furs = new FURSService(
                new JWTService(Fakes.Signature(), alias, cache), alias, null!,
                Fake<IPosAppContext>.With(new() { ["get_CurrentPosDevice"] = _ => device }), null!,
                Fake<ICommonParametersLoader>.With(new() { ["LoadSettings"] = _ => Task.FromResult(new CommonParamModel()) }));

            var request = furs.NewInvoiceRequest();
            request.CertAlias = "company";
            var invoice = request.Invoice;
            invoice.TaxNumber = 12345678;
            invoice.IssueDateTime = DateTime.Now;
            invoice.InvoiceIdentifier = new IdentifierType { BusinessPremiseId = "PP1", ElectronicDeviceId = "B1", InvoiceNumber = "7" };
            invoice.InvoiceAmount = invoice.PaymentAmount = 12.2m;
            invoice.AddTax(TaxType.VAT, 10m, 22m, 2.2m);
            cache.SetCertificate(cert, "company", false);
            invoice.ProtectedId = await new ZOIGenerator(Fakes.Signature(), alias, cache).GenerateZOIAsync(
                new ZOIGeneratorModel(invoice.IssueDateTime, 7, "PP1", "B1", invoice.InvoiceAmount, "12345678"));

            return (await furs.SendInvoice(new InvoiceRequestWrapper(request)), furs);
        }
        finally
        {
            store.Remove(cert);
        }
    }

    [Fact]
    public async Task InvoiceGetsEorAndZoi()
    {
        var (response, furs) = await Fiscalise(TestCompany.Certificate("CN=Test d.o.o., O=Test d.o.o., C=SI"));

        Assert.True(response.Success, furs.ErrorCode + " " + furs.Message);
        Assert.True(Guid.TryParse(response.UniqueInvoiceId, out _));
        Assert.Matches("^[0-9a-f]{32}$", response.ProtectedId);
    }

    [Fact]
    public async Task CertificateNotYetValidIsRefusedAndLeavesNoEor()
    {
        var (response, furs) = await Fiscalise(TestCompany.Certificate("CN=New d.o.o., C=SI", DateTimeOffset.UtcNow.AddDays(1)));

        Assert.False(response.Success);
        Assert.Equal("", response.UniqueInvoiceId);
        Assert.False(string.IsNullOrEmpty(furs.ErrorCode));
    }
}
