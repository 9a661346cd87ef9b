/*
 * Builds its own migrated main database in a temporary subdirectory. It stores three invoices
 * through NewInvoice, then overwrites their document and synchronization status on the entities.
 * It then checks what ForceFullSyncForUnsynchronizedInvoices leaves behind: only the completed
 * invoice owed a fiscalization sync becomes FullSync, while the synchronized invoice and the draft
 * keep their status.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Core.Application.Client.Features.Invoice.Commands;
using miteRen.Infrastructure.Client.Persistence.App;
using miteRen.Infrastructure.Client.Services;
using miteRen.Infrastructure.Client.Services.Invoice;

namespace Pages.Tests;

/// <summary>
/// The service module's "force full sync": every issued invoice still owed any sync is sent whole
/// next time; synchronized invoices and drafts stay as they are.
/// </summary>
public sealed class ResyncTests : IDisposable
{
    private readonly string _root = Directory.CreateTempSubdirectory("resync").FullName;

    [Fact]
    public async Task Only_issued_invoices_owed_a_sync_are_marked_for_full_sync()
    {
        var paths = new TempPaths(_root);
        // With Pooling=false, no connection stays open on the file, so Dispose can delete the
        // folder.
        IPosDbContextFactory factory = new PosDbContextFactory(new DbContextOptionsBuilder<PosDbContext>()
            .UseSqlite($"Data Source={paths.GetMainDBFilePath()};Pooling=false", m => m.MigrationsAssembly(typeof(PosDbContext).Assembly.FullName))
            .Options, paths);
        await new MainDbMigrator(factory).Migrate();
        var mapper = new MapperConfiguration(cfg => cfg.AddMaps(typeof(InvoiceService).Assembly)).CreateMapper();
        // The calculation service and the mediator are passed as null. Only NewInvoice and the
        // resync are called on this service.
        var service = new InvoiceService(factory, mapper, null!, null!);
        var statuses = new (DocumentStatus Document, SynchronizationStatus Sync)[]
        {
            (DocumentStatus.Completed, SynchronizationStatus.FiscalizationSync),
            (DocumentStatus.Completed, SynchronizationStatus.Synchronized),
            (DocumentStatus.Draft, SynchronizationStatus.PaymentSync),
        };
        var ids = new List<string>();
        await using (var context = await factory.CreateDbContextAsync())
        {
            foreach (var (document, sync) in statuses)
            {
                var invoice = new InvoiceDto { Id = Guid.NewGuid().ToString("N"), BusinessPremiseId = "P1", ElectronicDeviceId = "E1", Year = 2026 };
                Assert.True(await service.NewInvoice(new NewInvoiceCommand { Invoice = invoice }));
                // NewInvoice saves through its own context, so this context finds the new row. All
                // three status edits are then saved together below.
                var entity = context.Invoices.Single(i => i.Id == invoice.Id);
                (entity.DocumentStatus, entity.SynchronizationStatus) = (document, sync);
                ids.Add(invoice.Id);
            }
            await context.SaveChangesAsync();
        }

        Assert.True((await service.ForceFullSyncForUnsynchronizedInvoices()).Succeeded);

        await using var check = await factory.CreateDbContextAsync();
        // Read back with AsNoTracking from a new context, so the values come from the file, in the
        // order the invoices were created.
        Assert.Equal(
            [SynchronizationStatus.FullSync, SynchronizationStatus.Synchronized, SynchronizationStatus.PaymentSync],
            ids.Select(id => check.Invoices.AsNoTracking().Single(i => i.Id == id).SynchronizationStatus!.Value));
    }

    public void Dispose() => Directory.Delete(_root, true);
}
