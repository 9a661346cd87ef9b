using miteRen.Device.Common.Services;
using System.Net.Http.Json;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using miteRen.Common.Interfaces;
using miteRen.Common.Models;
using miteRen.Infrastructure.Client.Helpers;
using miteRen.Infrastructure.Client.Services;
using miteRen.Core.Application.Client.Features.FURS.Model;

namespace Fiscal.Tests;

/// <summary>
/// A Slovenian invoice through the FURS stand-in, built from the program's FURS model (010),
/// FURSConverter, ZOIGenerator and JWTService (014). 014's FURSService is not in the build yet, so its
/// token header and HTTPS call are made here as it makes them; the address comes from the program's
/// FURS setting (FiscalAddressSettings).
/// </summary>
[Collection(nameof(StandIns))]
public class FursTests
{
    const string FURSURL = "https://blagajne.fu.gov.si:9003/v1/cash_registers";

    static InvoiceRequestWrapper Invoice(X509Certificate2 cert, DateTime issued)
    {
        var request = new InvoiceRequest(false);
        var invoice = request.Invoice;
        invoice.TaxNumber = 12345678;
        invoice.IssueDateTime = issued;
        invoice.InvoiceIdentifier = new IdentifierType { BusinessPremiseId = "PP1", ElectronicDeviceId = "B1", InvoiceNumber = "7" };
        invoice.InvoiceAmount = 12.2m;
        invoice.PaymentAmount = 12.2m;
        invoice.AddTax(TaxType.VAT, 10m, 22m, 2.2m);
        var cache = new CertificateCacheService();
        cache.SetCertificate(cert, "company", false);
        var zoi = new ZOIGenerator(new SignatureServiceWindows(), Fake<ICertificateAliasProvider>.With([]), cache);
        invoice.ProtectedId = zoi.GenerateZOIAsync(new ZOIGeneratorModel(issued, 7, "PP1", "B1", invoice.InvoiceAmount, invoice.TaxNumber.ToString())).Result;
        return new InvoiceRequestWrapper(request);
    }

    static async Task<InvoiceResponse> Send(X509Certificate2 tlsCert, X509Certificate2 signer, InvoiceRequestWrapper payload)
    {
        var header = new TokenHeader
        {
            SubjectName = signer.SubjectName.Name.Replace(", ", ","),
            IssuerName = signer.IssuerName.Name.Replace(", ", ","),
            Serial = long.Parse(signer.SerialNumber, System.Globalization.NumberStyles.HexNumber),
        };
        var jwt = new JWTService(new SignatureServiceWindows(), Fake<ICertificateAliasProvider>.With([]), new CertificateCacheService());
        var token = jwt.Token(header, payload, signer, FURSConverter.Settings).Token;

        using var handler = new HttpClientHandler { ServerCertificateCustomValidationCallback = (_, _, _, _) => true };
        handler.ClientCertificates.Add(tlsCert);
        using var http = new HttpClient(handler);
        var response = await http.PostAsJsonAsync(FiscalAddressSettings.FURS(FURSURL) + "/invoices", new { token });
        var answer = (await response.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("token").GetString()!;
        return JsonSerializer.Deserialize<InvoiceRespWrapper>(jwt.ParseToken(answer, false).PayloadString, FURSConverter.Settings)!.InvoiceResponse;
    }

    [Fact]
    public async Task SignedInvoiceGetsEorAndZoi()
    {
        var cert = TestCompany.Certificate("CN=Test d.o.o., O=Test d.o.o., C=SI");
        var wrapper = Invoice(cert, new DateTime(2026, 12, 13, 10, 0, 0));

        var response = await Send(cert, cert, wrapper);

        Assert.Null(response.Error);
        Assert.True(Guid.TryParse(response.UniqueInvoiceId, out _));
        Assert.Matches("^[0-9a-f]{32}$", wrapper.InvoiceRequest.Invoice.ProtectedId);
        Assert.Equal(wrapper.InvoiceRequest.Header.MessageId, response.Header!.MessageId);
    }

    [Fact]
    public async Task InvoiceSignedWithAnotherKeyIsRefused()
    {
        var cert = TestCompany.Certificate("CN=Test d.o.o., C=SI");
        var other = TestCompany.Certificate("CN=Other d.o.o., C=SI");

        var response = await Send(cert, other, Invoice(other, DateTime.Now));

        Assert.Equal("", response.UniqueInvoiceId);
        Assert.False(string.IsNullOrEmpty(response.Error?.ErrorCode));
    }
}
