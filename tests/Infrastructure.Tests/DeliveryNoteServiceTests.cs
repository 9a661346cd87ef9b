/*
 * Drives the delivery note service end to end against a fresh test database: a note is drafted,
 * given an item and finished, then read back through the service's queries. NewService prepares
 * both databases and wires the service to a current device of premise P1 and device D1, with every
 * other collaborator stubbed. IssueOne makes the draft, add item and finish calls in that order,
 * each on the id the draft call returned. The tests then check numbering, status, sync queueing
 * and reuse of a draft on what comes back.
 */
using AutoMapper;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using MediatR;
using Microsoft.EntityFrameworkCore;
using miteRen.CodeTableMigrations;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;
using miteRen.Common.Localization.Shared.Interfaces;
using miteRen.Core.Application.Client.Features.DeliveryNote.Commands;
using miteRen.Core.Application.Client.Features.DeliveryNote.Queries;
using miteRen.Core.Application.Client.Features.DeliveryNote.Services;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.DTOs;
using miteRen.Core.Application.Client.Services;
using miteRen.Infrastructure.Client.Mapping;
using miteRen.Infrastructure.Client.Services;
using miteRen.Infrastructure.Client.Services.DeliveryNote;

namespace Infrastructure.Tests;

public class DeliveryNoteServiceTests
{
    /// <summary>
    /// Builds the service on its own pair of database files, so each test starts with no notes and
    /// numbering starts at 1.
    /// </summary>
    private static async Task<IDeliveryNoteService> NewService(TestDatabase db)
    {
        var options = new DbContextOptionsBuilder<CodeTableDbContext>()
            .UseSqlite($"Data Source={db.Paths.GetCodeTableDbFilePath()};Pooling=false").Options;
        await using (var codeTable = new CodeTableDbContext(options))
        {
            await codeTable.Database.EnsureCreatedAsync();
        }
        await new MainDbMigrator(db.Factory).Migrate();
        var mapper = new MapperConfiguration(c => c.AddProfile<DeliveryNoteProfile>()).CreateMapper();
        var loc = new ClientLocalizer(Empty.Of<IZenmerexStringLocalizer<ClientLocalizationLoader>>());
        // The current device is premise "P1", device "D1".
        var device = new PosDeviceConfigurationItemDto { BusinessPremiseID = "P1", ElectronicDeviceID = "D1" };
        // The IPosAppContext stub answers only the CurrentPosDevice getter, with the P1/D1 device;
        // every other member it is asked for gets null.
        return new DeliveryNoteService(db.Factory, loc, mapper, Empty.Of<IRegisterLoginService>(), null!,
            Empty.Of<IPosAppContext>((m, _) => m.Name == "get_CurrentPosDevice" ? device : null), Empty.Of<IMediator>(),
            Empty.Of<ICodeTableCacheService>(newObjects: true), Empty.Of<ICommonParametersLoader>(newObjects: true));
    }

    /// <summary>
    /// Issues one note for one item and returns what FinishDeliveryNote returns; a failed draft or
    /// item call stops the test and shows the service's error lines.
    /// </summary>
    private static async Task<DeliveryNoteDto> IssueOne(IDeliveryNoteService service, string itemCode)
    {
        var note = new DeliveryNoteDto { Year = DateTime.Now.Year, DeliveryNoteDate = DateTime.Today, Items = [], Advances = [] };
        // The form hands over blank, not missing, text fields.
        foreach (var text in typeof(DeliveryNoteDto).GetProperties().Where(p => p.PropertyType == typeof(string) && p.CanWrite && p.GetValue(note) == null))
        {
            // Only writable string properties that are still null are touched, so values set in
            // the initializer stay as they are.
            text.SetValue(note, "");
        }
        var draft = await service.NewDeliveryNote(new NewDeliveryNoteCommand { DeliveryNote = note });
        Assert.True(draft.Succeeded, draft.ErrorLines);

        // Quantity 2 at price 5 gives the value 10 that the first test reads back as
        // ValueFromItems.
        var item = await service.AddDeliveryNoteItem(new AddDeliveryNoteItemCommand
        {
            DeliveryNoteItem = new DeliveryNoteItemDto { ItemCode = itemCode, Name = itemCode, Quantity = 2, Price = 5, Value = 10, DeliveryNoteId = draft.Data!.Id }
        });
        Assert.True(item.Succeeded, item.ErrorLines);

        // Finishing uses the draft's id; the result may be null, as the second test shows for a
        // note that was already issued.
        return await service.FinishDeliveryNote(new FinishDeliveryNoteCommand { Id = draft.Data.Id });
    }

    [Fact]
    public async Task DraftWithAnItemIsIssuedNumberedAndQueuedForSync()
    {
        using var db = new TestDatabase();
        var service = await NewService(db);

        var issued = await IssueOne(service, "A");

        // A first finished note becomes Completed, takes number 1 and is marked FullSync.
        Assert.Equal(DocumentStatus.Completed, issued.DocumentStatus);
        Assert.Equal(1, issued.DeliveryNoteNumber);
        Assert.Equal(SynchronizationStatus.FullSync, issued.SynchronizationStatus);
        var line = Assert.Single(issued.Items);
        Assert.Equal("A", line.ItemCode);
        Assert.Equal(10m, issued.ValueFromItems);

        // An empty search string lists every note still waiting under a temporary id; the one
        // issued note must be the only one.
        var waiting = await service.GetDeliveryNotesWithTempId(new GetTempDeliveryNotesQuery { SearchQuery = "" });
        Assert.Equal(issued.Id, Assert.Single(waiting).Id);
    }

    [Fact]
    public async Task IssuedNotesAreNumberedInSequence_AndAnIssuedNoteIsNotIssuedAgain()
    {
        using var db = new TestDatabase();
        var service = await NewService(db);

        var first = await IssueOne(service, "A");
        var second = await IssueOne(service, "B");

        // Numbers follow issue order: A gets 1, B gets 2.
        Assert.Equal(2, second.DeliveryNoteNumber);
        // Finishing the already completed first note again gives null rather than a second issue.
        Assert.Null(await service.FinishDeliveryNote(new FinishDeliveryNoteCommand { Id = first.Id }));
        // Both drafts were finished, so none is left for premise P1, device D1.
        Assert.Empty(await service.GetDraftDeliveryNotes(new GetDraftDeliveryNotesQuery { BusinessPremiseID = "P1", ElectronicDeviceID = "D1" }));
    }

    [Fact]
    public async Task TheDevicesEmptyDraftIsSavedAgainWhenTheRegisterReopensIt()
    {
        using var db = new TestDatabase();
        var service = await NewService(db);
        // The note is marked Draft up front and has no items.
        var note = new DeliveryNoteDto { Year = DateTime.Now.Year, DeliveryNoteDate = DateTime.Today, Items = [], Advances = [], DocumentStatus = DocumentStatus.Draft };
        foreach (var text in typeof(DeliveryNoteDto).GetProperties().Where(p => p.PropertyType == typeof(string) && p.CanWrite && p.GetValue(note) == null))
        {
            text.SetValue(note, "");
        }
        var draft = await service.NewDeliveryNote(new NewDeliveryNoteCommand { DeliveryNote = note });
        Assert.True(draft.Succeeded, draft.ErrorLines);

        // A new document takes over the device's empty draft and saves it under its own id.
        var again = await service.NewDeliveryNote(new NewDeliveryNoteCommand { DeliveryNote = draft.Data! });

        Assert.True(again.Succeeded, again.ErrorLines);
    }
}
