/*
 * Runs a Slovenian invoice through SloveneFiscalizationService with real FURSService, ZOIGenerator
 * and FURSLogService instances, against a migrated SQLite database in a temp folder and the FURS
 * server from the StandIns fixture. The test certificate is added to the current user's My store
 * and to the certificate cache under the alias the fake alias provider returns. The test then
 * checks the invoice's EOR, ZOI and state, polls the background-written log for the tax JSON, and
 * reads the stored sequence number. The finally block removes the certificate and the folder even
 * when an assertion fails.
 */
using miteRen.Device.Common.Services;
using System.Security.Cryptography.X509Certificates;
using System.Text.Json;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Cashier;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.FURS.Queries;
using miteRen.Core.Application.Client.Features.Parameter.DTOs;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.DTOs;
using miteRen.Core.Application.Client.Services;
using miteRen.Infrastructure.Client.Mapping;
using miteRen.Infrastructure.Client.Persistence.App;
using miteRen.Infrastructure.Client.Services;
using miteRen.Logger.Interfaces;

namespace Fiscal.Tests;

/// <summary>
/// A finished Slovenian invoice through the program's SloveneFiscalizationService (FURSService,
/// ZOIGenerator, FURSLogService on a migrated database) to the FURS stand-in.
/// </summary>
[Collection(nameof(StandIns))]
public class SloveneFiscalizationTests
{
    // An exempt-rate (P) item reports its base as the exempt amount.
    [Theory]
    [InlineData("S", 22, "\"TaxesPerSeller\":[{\"VAT\":[{\"TaxableAmount\":10.00,\"TaxAmount\":2.20,\"TaxRate\":22.00}]}]")]
    [InlineData("P", 0, "\"TaxesPerSeller\":[{\"ExemptVATTaxableAmount\":10.00}]")]
    public async Task FinishedInvoiceGetsEorAndZoiAndIsStoredWithThem(string vatRateId, int vatRate, string taxes)
    {
        // A unique folder per run holds the main database file that TempPaths points to.
        var root = Path.Combine(Path.GetTempPath(), "fiscal-" + Guid.NewGuid().ToString("N"));
        var paths = new TempPaths(root);
        paths.EnsureAppDataStoragePath();
        // With pooling off, the database file is released once contexts are disposed, so the
        // folder can be deleted afterwards.
        var db = new PosDbContextFactory(new DbContextOptionsBuilder<PosDbContext>()
            .UseSqlite($"Data Source={paths.GetMainDBFilePath()};Pooling=false").Options, paths);
        // The schema must exist before the log service or the invoice insert touch the database.
        await new MainDbMigrator(db).Migrate();
        var mapper = new MapperConfiguration(c => c.AddProfile<FursProfile>()).CreateMapper();
        var logService = new FURSLogService(mapper, db);

        var cert = TestCompany.Certificate("CN=Test d.o.o., O=Test d.o.o., C=SI");
        using var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
        store.Open(OpenFlags.ReadWrite);
        store.Add(cert);
        try
        {
            var device = new PosDeviceConfigurationItemDto { CompanyID = "c1", VATNumber = "12345678", CertificateAliasID = cert.SerialNumber };
            var context = Fake<IPosAppContext>.With(new() { ["get_HasContext"] = _ => true, ["get_CurrentPosDevice"] = _ => device });
            // The alias provider returns "company" for every request, the same name the cache
            // holds the certificate under.
            var alias = Fake<ICertificateAliasProvider>.With(new() { ["GetFURSCertificateAlias"] = _ => "company" });
            var cache = new CertificateCacheService();
            cache.SetCertificate(cert, "company", false);
            var furs = new FURSService(new JWTService(new SignatureServiceWindows(), alias, cache), alias, null!, context, null!,
                Fake<ICommonParametersLoader>.With(new() { ["LoadSettings"] = _ => Task.FromResult(new CommonParamModel()) }));
            var service = new SloveneFiscalizationService(context,
                Fake<IParameterService>.With(new() { ["GetParameterAsync"] = _ => Task.FromResult(new ParameterDto { Value = JsonSerializer.Serialize(new CompanyInfoDto { VATNumber = "12345678" }) }) }),
                furs,
                Fake<ICashierService>.With(new() { ["GetCashier"] = _ => Task.FromResult(new CashierDto { VatNumber = "87654321" }) }),
                null!, logService, new ZOIGenerator(new SignatureServiceWindows(), alias, cache), alias,
                Fake<ILogger>.With(new() { ["AddToLog"] = _ => null }));

            var invoice = new InvoiceDto
            {
                Id = Guid.NewGuid().ToString(),
                IssueDateTime = DateTime.Now, Year = DateTime.Now.Year, InvoiceNumber = 7, InternalInvoiceNumber = "7",
                BusinessPremiseId = "PP1", ElectronicDeviceId = "B1", CashierId = "k1",
                Items = [new InvoiceItemDto { Quantity = 1, Value = 10m + vatRate / 10m, VATBase = 10m, VATRate = vatRate, VATAmount = vatRate / 10m, VATRateId = vatRateId }],
            };
            await using (var posDb = db.CreateDbContext())
            {
                // An invoice row with the same Id is stored first, with every null string property
                // set to "", so the service has a row in which to record FiscalizationSequence.
                var row = new miteRen.Core.Domain.Client.Entities.Invoice.Invoice { Id = invoice.Id };
                foreach (var p in row.GetType().GetProperties().Where(p => p.PropertyType == typeof(string) && p.GetValue(row) == null))
                    p.SetValue(row, "");
                posDb.Invoices.Add(row);
                await posDb.SaveChangesAsync();
            }
            var result = await service.FiscalizeInvoice(invoice);

            Assert.True(result.IsOk, result.Message);
            Assert.True(Guid.TryParse(invoice.EOR, out _));
            Assert.Matches("^[0-9a-f]{32}$", result.ZOI);
            Assert.Equal(FiscalizationState.Fiscalized, invoice.VATConfirmationStatus);

            // The log is written in the background; it is read back by premise, device, year and number.
            var query = new GetFURSLogQuery { BusinessPremiseID = "PP1", ElectronicDeviceID = "B1", Year = invoice.Year, InvoiceNumber = "7" };
            List<FURSLogDto> logs = [];
            // Polls up to 100 times, with a 50 ms delay after each try (about 5 seconds), because
            // the log entry is written in the background.
            for (var i = 0; i < 100 && logs.Count == 0; i++, await Task.Delay(50))
                logs = await logService.GetFURSLogs(query);
            var log = Assert.Single(logs);
            Assert.Equal(invoice.EOR, log.InvoiceEOR);
            Assert.Equal(result.ZOI, log.InvoiceZOI);
            // The request JSON must contain the taxes fragment for this case, either the VAT
            // amounts for S or only the exempt amount for P.
            Assert.Contains(taxes, log.RequestJson);
            await using (var posDb = db.CreateDbContext())
                Assert.Equal(1, (await posDb.Invoices.SingleAsync()).FiscalizationSequence);
        }
        finally
        {
            store.Remove(cert);
            // If the folder is still in use it is left in place, so cleanup does not fail the
            // test.
            try { Directory.Delete(root, true); } catch (IOException) { }
        }
    }
}
