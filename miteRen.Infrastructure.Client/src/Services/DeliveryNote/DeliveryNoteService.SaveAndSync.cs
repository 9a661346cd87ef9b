using System.Runtime.CompilerServices;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using miteRen.Common;
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.Enumerations;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.DeliveryNote.Commands;
using miteRen.Core.Application.Client.Features.DeliveryNote.Queries;
using miteRen.Core.Application.Client.Features.DeliveryNote.Services;
using miteRen.Core.Domain.Client.Entities.DeliveryNote;
using miteRen.Core.Application.Client.Services;
using miteRen.Infrastructure.Client.Persistence.App;

namespace miteRen.Infrastructure.Client.Services.DeliveryNote;

public partial class DeliveryNoteService : IDeliveryNoteService
{
    public async Task<bool> UpdateDeliveryNoteTexts(UpdateDeliveryNoteTextsCommand command,
        CancellationToken cancellationToken = default)
    {
        await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);

        var deliveryNote = await dbContext.DeliveryNotes
                               .Where(f => f.Id == command.DeliveryNoteId)
                               .FirstOrDefaultAsync(cancellationToken)
                           ?? throw new UserFriendlyException("Delivery note does not exist!",
                               Loc.GetExceptionDeliveryNoteNotExist());

        if (deliveryNote != null)
        {
            deliveryNote.DeliveryNoteText = command.DeliveryNoteText;
            // Only an empty status is set; an existing status, even FullySyncd, is kept after the
            // text is changed.
            deliveryNote.SynchronizationStatus = deliveryNote.SynchronizationStatus ?? SynchronizationStatus.FullSync;
            await dbContext.SaveChangesAsync(cancellationToken);
            return true;
        }

        return false;
    }

#if REPEAT_BUILT_FROM_DeliveryNoteService_ComponentItems // repeat: the build takes this member from DeliveryNoteService.ComponentItems.cs
    public async IAsyncEnumerable<DeliveryNoteItemDto> GetComponentItems(GetDeliveryNoteComponentItemsQuery query,
        [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        var items = GetItemsRecursive(query);

        await foreach (var item in items)
        {
            yield return item;
        }
    }
#endif

    public async Task<bool> RemoveDeliveryNoteItem(RemoveDeliveryNoteItemCommand command,
        CancellationToken cancellationToken = default)
    {
        if (command.DeliveryNote == null)
        {
            throw new Exception("command.DeliveryNote == null");
        }

        var itemToRemove = command.DeliveryNote;


        await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);

        // The item is removed by id alone, so the rest of the command's note is not read. A
        // missing id throws.
        var existingItem = await dbContext.DeliveryNoteItems
                               .Where(f => f.Id == itemToRemove.Id)
                               .FirstOrDefaultAsync(cancellationToken)
                           ?? throw new Exception("existingItem == null");

        dbContext.DeliveryNoteItems.Remove(existingItem);

        await dbContext.SaveChangesAsync(cancellationToken);

        return true;
    }

    public async Task<DocumentPrintCopyDto> AddDeliveryNotePrintCopy(AddDeliveryNotePrintCopyCommand command,
        CancellationToken cancellationToken = default)
    {
        await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);

        var deliveryNote = await dbContext.DeliveryNotes
                               .Where(f => f.Id == command.Id)
                               .Include(i => i.DeliveryNotePrintCopies)
                               .FirstOrDefaultAsync(cancellationToken)
                           ?? throw new UserFriendlyException("Delivery note does not exist!",
                               Loc.GetExceptionDeliveryNoteNotExist());

        // Copy numbers start at 0 for the first print and then run one past the highest stored
        // number, so copies 0, 1, 2 give 3 next. Null copy numbers count as 0, so a single copy
        // with a null number gives 1.
        int copyNumber =
            deliveryNote.DeliveryNotePrintCopies.Any()
                ? (deliveryNote.DeliveryNotePrintCopies.Max(i => i.CopyNumber) ?? 0)
                  + 1
                : 0;


        // The navigation is left null and only the foreign key is set; adding the copy to the
        // tracked note's collection is what links it.
        var copyEntity = new DeliveryNotePrintCopy
                         {
                             CopyNumber = copyNumber,
                             CreatedDate = DateTime.Now,
                             Description = command.Description,
                             DeliveryNoteId = command.Id,
                             DeliveryNote = null
                         };


        // A note with no status yet is placed by whether it has a back-office number: without one
        // it has never been pushed and counts as NotSyncd, with one it counts as FullySyncd.
        deliveryNote.SynchronizationStatus = deliveryNote.SynchronizationStatus ??
                                             (string.IsNullOrWhiteSpace(deliveryNote.DeliveryNoteBackendNumber)
                                                 ? SynchronizationStatus.FullSync
                                                 : SynchronizationStatus.Synchronized);


        // Ignore is left untouched so that a new print copy never pulls an excluded note into
        // synchronisation.
        if (deliveryNote.SynchronizationStatus != SynchronizationStatus.Ignore)
        {
            // A note already pushed only needs its print copies sent, so it moves to
            // PrintCopySyncd. Any other state, such as Failed or Syncing, is reset to NotSyncd and
            // is pushed again in full.
            if (deliveryNote.SynchronizationStatus == SynchronizationStatus.Synchronized ||
                deliveryNote.SynchronizationStatus == SynchronizationStatus.PrintCopySync)
            {
                deliveryNote.SynchronizationStatus = SynchronizationStatus.PrintCopySync;
            }
            else
            {
                deliveryNote.SynchronizationStatus = SynchronizationStatus.FullSync;
            }
        }

        // The copy is added after the status is worked out, so both changes go out in the same
        // SaveChanges.
        deliveryNote.DeliveryNotePrintCopies.Add(copyEntity);


        await dbContext.SaveChangesAsync(cancellationToken);

        return Mapper.Map<DocumentPrintCopyDto>(copyEntity);
    }

#if REPEAT_BUILT_FROM_DeliveryNoteService_Finish // repeat: the build takes this member from DeliveryNoteService.Finish.cs
    public async Task<DeliveryNoteDto?> FinishDeliveryNote(FinishDeliveryNoteCommand command,
        CancellationToken cancellationToken = default)
    {
        await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);

        var deliveryNotes = dbContext.DeliveryNotes
            .Include(i => i.DeliveryNoteItems);

        global::miteRen.Core.Domain.Client.Entities.DeliveryNote.DeliveryNote? deliveryNote = null;
        if (!string.IsNullOrEmpty(command.DeliveryNoteId))
            deliveryNote = await deliveryNotes.FirstOrDefaultAsync(f => f.Id == command.DeliveryNoteId,
                cancellationToken);


        // When no local id is given, or no row matches it, the note is looked up by back-office
        // number and year instead, because back-office numbers are only unique within a year.
        deliveryNote ??= await deliveryNotes.FirstOrDefaultAsync(f =>
                f.DeliveryNoteBackendNumber == command.BackendDeliveryNoteNumber &&
                f.Year == command.DeliveryNoteYear,
            cancellationToken);

        if (deliveryNote == null)
        {
            throw new UserFriendlyException("Delivery note does not exist!",
                Loc.GetExceptionDeliveryNoteNotExist());
        }

        // Notes that are no longer open are not changed and the caller gets null rather than an
        // error.
        if (deliveryNote.DocumentStatus != DocumentStatus.Open)
            return null;

        // Without a logged-in cashier the note keeps whatever cashier it already had.
        if (RegisterLoginService.CurrentCashier != null)
        {
            deliveryNote.CashierId = RegisterLoginService.CurrentCashier.Id;
        }

        // The status is always reset, even from PrintCopySyncd or Ignore, so the finished note is
        // pushed again in full.
        deliveryNote.SynchronizationStatus = SynchronizationStatus.NotSyncd;

        await dbContext.SaveChangesAsync(cancellationToken);

        DeliveryNoteDto resultDeliveryNote = MapEntityToDto(deliveryNote);

        // MapEntityToDto does not fill sub-items, so each item's component items are copied over
        // from the matching loaded entity by id.
        foreach (var item in resultDeliveryNote.Items)
        {
            var subItems = deliveryNote.DeliveryNoteItems
                .Where(f => f.Id.Equals(item.Id))
                .FirstOrDefault()?.ComponentItems;

            if (subItems != null)
            {
                item.SubItems = Mapper.Map<List<DeliveryNoteItem>, List<DeliveryNoteItemDto>>(subItems);
            }
        }

        return resultDeliveryNote;
    }
#endif

    public async Task<DeliveryNoteDto?> SaveDeliveryNote(SaveDeliveryNoteCommand command,
        CancellationToken cancellationToken = default)
    {
        try
        {
            await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);

            var deliveryNotes = dbContext.DeliveryNotes
                .Include(i => i.DeliveryNoteItems);

            global::miteRen.Core.Domain.Client.Entities.DeliveryNote.DeliveryNote? deliveryNote = null;
            if (!string.IsNullOrEmpty(command.DeliveryNoteId))
                deliveryNote = await deliveryNotes.FirstOrDefaultAsync(f => f.Id == command.DeliveryNoteId,
                    cancellationToken);


            deliveryNote ??= await deliveryNotes.FirstOrDefaultAsync(f =>
                    f.DeliveryNoteBackendNumber == command.BackendDeliveryNoteNumber &&
                    f.Year == command.DeliveryNoteYear,
                cancellationToken);

            if (deliveryNote == null)
            {
                throw new UserFriendlyException("Delivery note does not exist!",
                    Loc.GetExceptionDeliveryNoteNotExist());
            }

            // Same lookup and open-state rule as FinishDeliveryNote.
            if (deliveryNote.DocumentStatus != DocumentStatus.Draft)
                return null;

            if (RegisterLoginService.CurrentCashier != null)
            {
                deliveryNote.CashierId = RegisterLoginService.CurrentCashier.Id;
            }

            deliveryNote.SynchronizationStatus = SynchronizationStatus.FullSync;

            await dbContext.SaveChangesAsync(cancellationToken);

            DeliveryNoteDto resultDeliveryNote = MapEntityToDto(deliveryNote);

            foreach (var item in resultDeliveryNote.Items)
            {
                var subItems = deliveryNote.DeliveryNoteItems
                    .Where(f => f.Id.Equals(item.Id))
                    .FirstOrDefault()?.ComponentItems;

                if (subItems != null)
                {
                    item.SubItems = Mapper.Map<List<DeliveryNoteItem>, List<DeliveryNoteItemDto>>(subItems);
                }
            }

            return resultDeliveryNote;
        }
        catch (UserFriendlyException)
        {
            throw;
        }
        catch (Exception db)
        {
            throw new UserFriendlyException(db.Message, Loc.GetDeliveryNotesErrorSave());
        }
    }

    public async Task<DeliveryNoteDto> GetLocalDeliveryNote(GetLocalDeliveryNoteQuery command,
        CancellationToken cancellationToken = default)
    {
        try
        {
            await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);

            var deliveryNote = await dbContext.DeliveryNotes.AsNoTracking()
                    .Include(i => i.DeliveryNoteItems)
                    .Include(i => i.DeliveryNotePrintCopies)
                    .Where(f => f.Id == command.Guid)
                    .FirstOrDefaultAsync(cancellationToken)
                ?? throw new UserFriendlyException("Delivery note does not exist!",
                    Loc.GetExceptionDeliveryNoteNotExist());

            // Only open notes are returned; any other state gives null even though the return type
            // is not nullable.
            if (deliveryNote.DocumentStatus != DocumentStatus.Draft)
                return null;

            return MapEntityToDto(deliveryNote);
        }
        catch (Exception dbException)
        {
            throw new UserFriendlyException(dbException.Message, "Napaka pri iskanju dobavnice");
        }
    }

#if REPEAT_BUILT_FROM_DeliveryNoteService_UnsynchronizedNotes // repeat: the build takes this member from DeliveryNoteService.UnsynchronizedNotes.cs
    public async Task<IEnumerable<DeliveryNoteDto>> GetDeliveryNotesWithTempId(GetTempDeliveryNotesQuery request,
        CancellationToken cancellationToken = default)
    {
        try
        {
            await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);

            // Only notes waiting for a full push or a print-copy push are picked up, so
            // FullySyncd, Ignore and failed notes are left out.
            var deliveryNotes = await dbContext.DeliveryNotes
                .AsNoTracking()
                .Where(i => (i.SynchronizationStatus == SynchronizationStatus.NotSyncd ||
                             i.SynchronizationStatus == SynchronizationStatus.PrintCopySyncd))
                .Include(i => i.DeliveryNoteItems).ToListAsync(cancellationToken);

            if (!deliveryNotes.Any())
            {
                return new List<DeliveryNoteDto>();
            }

            return deliveryNotes.Select(deliveryNote => MapEntityToDto(deliveryNote)).ToList();
        }
        catch (Exception e)
        {
            throw new UserFriendlyException(e.Message, "Napaka pri pridobivanju dobavnic");
        }
    }
#endif

    /// <summary>
    /// Returns success with nothing to do when no note is waiting.
    /// </summary>
    public async Task<Result<bool>> TriggerSynchronization(SynchronizationDeliveryNoteTriggerCommand command,
        CancellationToken cancellationToken = default)
    {
        IEnumerable<DeliveryNoteDto> deliveryNotes =
            await GetDeliveryNotesWithTempId(new GetTempDeliveryNotesQuery(), cancellationToken);

        if (deliveryNotes.Any())
        {
            var commandSync = new SynchronizeDeliveryNoteCommand
                              {
                                  DeliveryNotes = deliveryNotes.ToList()
                              };

            return await SynchronizeDeliveryNotes(commandSync, cancellationToken: cancellationToken);
        }

        return Result<bool>.Success(true);
    }

    public async Task<Result<bool>> SynchronizeDeliveryNotes(SynchronizeDeliveryNoteCommand command,
        CancellationToken cancellationToken = default)
    {
        try
        {
            if (command.DeliveryNotes != null)
            {
                await PreprocessSync(command.DeliveryNotes);

                foreach (var deliveryNote in command.DeliveryNotes)
                {
                    // The DTO status chooses the push path: NotSyncd sends the whole note and
                    // PrintCopySyncd sends only its print copies. States that are not picked up by
                    // GetDeliveryNotesWithTempId throw.
                    switch (deliveryNote.SynchronizationStatus)
                    {
                        case SynchronizationStatus.FullSync:
                        {
                            await FullySync(deliveryNote, cancellationToken);
                            break;
                        }
                        case SynchronizationStatus.Failed:
                        {
                            throw new NotImplementedException("Illegal delivery note state!");
                        }
                        case SynchronizationStatus.PrintCopyFailed:
                        {
                            throw new NotImplementedException("Illegal delivery note state!");
                        }
                        case SynchronizationStatus.Syncing:
                        {
                            throw new NotImplementedException("Illegal delivery note state!");
                        }
                        case SynchronizationStatus.PrintCopySync:
                        {
                            await PrintCopySync(deliveryNote, cancellationToken);
                            break;
                        }
                        case SynchronizationStatus.Ignore:
                        {
                            throw new NotImplementedException("Illegal delivery note state!");
                        }
                    }
                }
            }

            return Result<bool>.Success(true);
        }
        catch (Exception e)
        {
            return Result<bool>.Failure(e.Message);
        }
    }

    private Task PreprocessSync(List<DeliveryNoteDto> command)
    {
        return Task.CompletedTask;
    }
}
