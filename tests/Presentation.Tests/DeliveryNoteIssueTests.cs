using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using miteRen.CodeTableMigrations;
using miteRen.Common.DTOs;
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;
using miteRen.Core.Application.Client.Features.Cashier.Queries;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.DTOs;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Infrastructure.Client.Persistence.App;
using miteRen.Presentation.Client.Model.Register.DeliveryNote;

namespace Presentation.Tests;

/// <summary>Issue 25: a delivery note from the register, with a line of an item taken from a batch.</summary>
[Collection(nameof(ProgramStartTests))]
public class DeliveryNoteIssueTests
{
    [Fact]
    public async Task ANewDeliveryNoteWithABatchLineIsIssuedAndStored()
    {
        var (app, _) = await ProgramHost.Start.CreateWindowAsync(Directory.CreateTempSubdirectory().FullName);
        app.Services.GetRequiredService<miteRen.Logger.Interfaces.ILogger>().UnsubscribeHandlers();
        await app.Services.GetRequiredService<IPosAppContextManager>().SwitchContextTo(new PosDeviceConfigurationItemDto
        {
            CompanyID = "c" + Guid.NewGuid().ToString("N"), BusinessPremiseID = "PP1", ElectronicDeviceID = "B1",
        });
        using var scope = app.Services.CreateScope();
        var paths = scope.ServiceProvider.GetRequiredService<IPosAppDataStoragePathProvider>();
        paths.EnsureAppDataStoragePath();
        var codeTables = new DbContextOptionsBuilder<CodeTableDbContext>().UseSqlite($"Data Source={paths.GetCodeTableDbFilePath()};Pooling=false").Options;
        await using (var seed = new CodeTableDbContext(codeTables))
        {
            await seed.Database.EnsureCreatedAsync();
            seed.Cashiers!.Add(new Cashier { Id = "k1", Name = "Ana", Pin = "1111" });
            seed.VatItems!.Add(new VatItem { Id = "S", Name = "22 %", VatRates = [new VatItemRate { Id = "S1", VatItemId = "S", Rate = 22m }] });
            await seed.SaveChangesAsync();
        }
        await scope.ServiceProvider.GetRequiredService<IMainDbMigrator>().Migrate();
        Assert.True(await scope.ServiceProvider.GetRequiredService<IRegisterLoginService>().ChangeCashierOnInvoice(new GetCashierQuery { Pin = "1111" }));

        // The page's context provider takes the culture manager, which lists the languages the texts come in.
        scope.ServiceProvider.GetRequiredService<ICultureManager>();
        // The register's delivery note: a new draft, the item with the batch its dialog gave, then the issue.
        var note = ActivatorUtilities.CreateInstance<RegisterDeliveryNoteViewModel>(scope.ServiceProvider);
        await note.InitializeNewDocument(false);
        var draftId = note.Document.Id;
        await note.AddDeliveryNoteItem(new ItemDto { Id = "2001", Name = "Sendvič", Price = 4.2m, PriceWithoutVAT = 3.44m, VATRateId = "S", Type = "B",
            BatchNumberMode = BatchNumberMode.Validated, BatchNumber = "L2026-12" });
        await note.FinishDeliveryNote();

        await using var check = await scope.ServiceProvider.GetRequiredService<IPosDbContextFactory>().CreateDbContextAsync();
        var stored = await check.DeliveryNotes.SingleAsync(d => d.Id == draftId);
        Assert.Equal(DocumentStatus.Completed, stored.DocumentStatus);
        Assert.Equal(1, stored.DeliveryNoteNumber);
        Assert.Equal("L2026-12", Assert.Single(await check.DeliveryNoteItems.Where(i => i.DeliveryNoteId == draftId).ToListAsync()).BatchNumber);
    }
}
