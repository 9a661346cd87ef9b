/*
 * Builds the program's CroatianFiscalizationService from Fake dependencies and sends one fixed
 * invoice to the CIS server that the StandIns collection fixture started. The tests check the
 * returned EOR and ZOI and their FURS log entry, that a forced failure yields the same ZOI, and
 * that a refused certificate leaves no EOR. A further test checks the element order of the
 * serialized data-change request.
 */
using System.Text.Json;
using System.Xml.Linq;
using System.Xml.Serialization;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Cashier;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Core.Application.Client.Features.FURS.Commands;
using miteRen.Core.Application.Client.Features.FURS.Services;
using miteRen.Core.Application.Client.Features.Parameter.DTOs;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.DTOs;
using miteRen.Core.Application.Client.Features.PUHR.Model;
using miteRen.Core.Application.Client.Services;
using miteRen.Infrastructure.Client.Services;
using miteRen.Logger.Interfaces;

namespace Fiscal.Tests;

/// <summary>
/// A Croatian invoice through the program's CroatianFiscalizationService to the CIS stand-in: the
/// company certificate comes from the certificate provider (the device uses the server certificate).
/// </summary>
[Collection(nameof(StandIns))]
public class CisTests
{
    /// <summary>
    /// Each call builds a new service with its own log list, and Single requires exactly one FURS
    /// log entry per fiscalization.
    /// </summary>
    static async Task<(InvoiceDto Invoice, FiscalizationResultAndLog Outcome)> Fiscalise(System.Security.Cryptography.X509Certificates.X509Certificate2 cert)
    {
        var logs = new List<FURSLogDto>();
        var cis = Cis(cert, logs);

        // A 10 base at a 25% rate gives 2.5 VAT and 12.5 in total, paid with the cash method that
        // the fake payment list marks as cash.
        var invoice = new InvoiceDto
        {
            IssueDateTime = DateTime.Now, InvoiceNumber = 5, CashierId = "k1", VATConfirmationStatus = FiscalizationState.FullFiscalization,
            BusinessPremiseId = "P1", ElectronicDeviceId = "1",
            Items = [new InvoiceItemDto { Quantity = 1, BaseValue = 12.5m, VATBase = 10m, VATRate = 25m, VATAmount = 2.5m, VATRateId = "25" }],
            Payments = [new InvoicePaymentDto { PaymentMethod = "cash" }],
        };
        var result = await cis.FiscalizeInvoice(invoice);
        return (invoice, new(result, logs.Single()));
    }

    static CroatianFiscalizationService Cis(System.Security.Cryptography.X509Certificates.X509Certificate2 cert, List<FURSLogDto> logs)
    {
        // The device and company VAT numbers match, and cashier k1 maps to its own VAT number in
        // the fake code table.
        var device = new PosDeviceConfigurationItemDto { CompanyID = "c1", BusinessPremiseID = "P1", ElectronicDeviceID = "1", VATNumber = "12345678901", UsesServerCertificate = true };
        var company = JsonSerializer.Serialize(new CompanyInfoDto { VATNumber = "12345678901", VATLiability = true });
        // Fake handlers are keyed by member name, with property getters named as their get_
        // accessors.
        return new CroatianFiscalizationService(
            Fake<ICertificateProvider>.With(new() { ["Get"] = _ => Task.FromResult(cert) }),
            Fake<IPosAppContext>.With(new() { ["get_HasContext"] = _ => true, ["get_CurrentPosDevice"] = _ => device }),
            Fake<ICodeTableCacheService>.With(new()
            {
                ["get_CashiersMap"] = _ => new Dictionary<string, CashierDto> { ["k1"] = new() { VatNumber = "98765432109" } },
                ["get_PaymentMethods"] = _ => new List<PaymentMethodDto> { new() { Id = "cash", IsCash = true } },
                ["get_Countries"] = _ => new List<CountryDto>(),
            }),
            Fake<IParameterService>.With(new() { ["GetParameterAsync"] = _ => Task.FromResult(new ParameterDto { Value = company }) }),
            Fake<IFURSLogService>.With(new() { ["AddFURSLog"] = a => { logs.Add(((AddFURSLogCommand)a[0]!).FURSLog); return Task.FromResult(true); } }),
            Fake<ILogger>.With(new() { ["AddToLog"] = _ => null }),
            null!);
    }

    record FiscalizationResultAndLog(miteRen.Core.Application.Client.Features.FURS.Model.FiscalizationResult Result, FURSLogDto Log);

    [Fact]
    public async Task InvoiceGetsJirAndZki()
    {
        var (_, outcome) = await Fiscalise(TestCompany.Certificate("CN=Test d.o.o., C=HR"));

        Assert.True(outcome.Result.IsOk, outcome.Result.Message);
        // The EOR must parse as a GUID and the ZOI must be 32 lowercase hex characters; the log
        // must carry the same EOR.
        Assert.True(Guid.TryParse(outcome.Result.EOR, out _));
        Assert.Matches("^[0-9a-f]{32}$", outcome.Result.ZOI);
        Assert.Equal(outcome.Result.EOR, outcome.Log.InvoiceEOR);
    }

    [Fact]
    public async Task ZkiOfAnUnsentInvoiceIsTheOneItsRequestCarries()
    {
        var cert = TestCompany.Certificate("CN=Test d.o.o., C=HR");
        var (invoice, outcome) = await Fiscalise(cert);

        // With the same invoice and certificate, the run forced to fail must still report the ZOI
        // that the sent request carried; its logs go to a throwaway list.
        var unsent = await Cis(cert, []).FiscalizeInvoice(invoice, forceFail: true);

        Assert.False(unsent.IsOk);
        Assert.Equal(outcome.Result.ZOI, unsent.ZOI);
    }

    [Fact]
    public async Task RefusedSignatureIsLoggedAndLeavesNoJir()
    {
        // A certificate with another subject and a time one day ahead, which the server is
        // expected to refuse.
        var (invoice, outcome) = await Fiscalise(TestCompany.Certificate("CN=New d.o.o., C=HR", DateTimeOffset.UtcNow.AddDays(1)));

        Assert.False(outcome.Result.IsOk);
        Assert.True(string.IsNullOrEmpty(outcome.Result.EOR));
        Assert.False(string.IsNullOrEmpty(outcome.Log.ErrorCode));
        // The refusal must be logged with an error code and leave the invoice's EOR empty.
        Assert.True(string.IsNullOrEmpty(invoice.EOR));
    }

    [Fact]
    public void DataChangeRacunKeepsTheSchemaSequence()
    {
        var request = new PromijeniPodatkeRacunaZahtjev
        {
            Racun = new Racun
            {
                Oib = "12345678901", IznosUkupno = "12.50", NacinPlac = "G", OibOper = "98765432109", ZastKod = "0123456789abcdef0123456789abcdef",
                ParagonBrRac = "1/1/1", OibPrimateljaRacuna = "11111111111", PromijenjeniNacinPlac = "K", PromijenjeniOibPrimateljaRacuna = "11111111111",
            },
        };
        var xml = new StringWriter();
        new XmlSerializer(typeof(PromijeniPodatkeRacunaZahtjev)).Serialize(xml, request);

        var racun = XDocument.Parse(xml.ToString()).Root!.Element(XName.Get("Racun", "http://www.apis-it.hr/fin/2012/types/f73"))!;
        // The expected list also names elements this test leaves unset, so the check covers the
        // whole element sequence that the serializer writes.
        Assert.Equal(["Oib", "USustPdv", "DatVrijeme", "OznSlijed", "BrRac", "Pdv", "IznosUkupno", "NacinPlac", "OibOper", "ZastKod", "NakDost",
            "ParagonBrRac", "OibPrimateljaRacuna", "PromijenjeniNacinPlac", "PromijenjeniOibPrimateljaRacuna"], racun.Elements().Select(e => e.Name.LocalName));
    }
}
