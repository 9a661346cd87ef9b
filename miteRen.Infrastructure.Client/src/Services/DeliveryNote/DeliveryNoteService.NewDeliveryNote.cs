/*
 * Creates a delivery note or updates an existing one, and returns it as a DTO wrapped in a Result.
 * When a POS device is active, a blank incoming note is refused if another blank draft already
 * exists for the same premise and device. A note whose Id matches a stored row is updated in
 * place: its fields are copied, its items are replaced, it is saved and its shop is attached. Any
 * other note is inserted as new, after it gets an Id and a number if it lacks them, and after
 * device, text and default pricing fields are filled in. Exceptions inside the main block become
 * Failure results.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using miteRen.Common;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.Enumerations;
using miteRen.Common.Models;
using miteRen.Common.Utils;
using miteRen.Core.Application.Client.Features.DeliveryNote.Commands;
using miteRen.Core.Application.Client.Features.DeliveryNote.DTOs;
using miteRen.Core.Application.Client.Features.DeliveryNote.Queries;
using miteRen.Core.Application.Client.Features.DeliveryNote.Services;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Entities.DeliveryNote;
using miteRen.Infrastructure.Client.Persistence.App;

namespace miteRen.Infrastructure.Client.Services.DeliveryNote;

public partial class DeliveryNoteService : IDeliveryNoteService
{
        public async Task<Result<Common.DTOs.Document.DeliveryNote.DeliveryNoteDto>> NewDeliveryNote(
            NewDeliveryNoteCommand command,
            CancellationToken cancellationToken)
        {
            // This check sits outside the try block, so a missing note reaches the caller as an
            // exception rather than as a Failure result.
            if (command.DeliveryNote == null)
            {
                throw new Exception("command.DeliveryNote == null");
            }

            try
            {
                // The context is disposed when the method returns, so every query and save below
                // uses this single context.
                await using var db = await DbFactory.CreateDbContextAsync(cancellationToken);

                if (AppContext.CurrentPosDevice != null)
                {
                    var incomingNote = Mapper.Map<Core.Domain.Client.Entities.DeliveryNote.DeliveryNote>(command.DeliveryNote);
                    // A note counts as blank when it has no customer, no items and no advances. A
                    // null collection is treated as empty.
                    var incomingIsBlank = string.IsNullOrEmpty(incomingNote.CustomerId) &&
                        !(incomingNote.DeliveryNoteItems?.Any() ?? false) &&
                        !(incomingNote.DeliveryNoteAdvances?.Any() ?? false);
                    var incomingId = command.DeliveryNote.Id;
                    // The incoming Id is left out of the count so that saving the same blank draft
                    // again is not blocked by its own stored row.
                    var totalDraftsCount = await db.DeliveryNotes
                    .Include(f => f.DeliveryNoteItems)
                    .Include(f => f.DeliveryNoteAdvances)
                    .CountAsync(f =>
                        f.Id != incomingId &&
                        f.BusinessPremiseId.Equals(AppContext.CurrentPosDevice.BusinessPremiseID) &&
                        f.ElectronicDeviceId.Equals(AppContext.CurrentPosDevice.ElectronicDeviceID) &&
                        f.DocumentStatus == DocumentStatus.Draft && string.IsNullOrEmpty(f.CustomerId) &&
                        !f.DeliveryNoteItems.Any() && !f.DeliveryNoteAdvances.Any(), cancellationToken);
                    if (incomingIsBlank && totalDraftsCount > 0)
                    {
                        return Result<Common.DTOs.Document.DeliveryNote.DeliveryNoteDto>.Failure("Draft already exists");
                    }
                }

                // The lookup runs even when the Id is empty, but the condition below only takes
                // the update path when an Id was given and a row was found. A given Id with no
                // stored row falls through to the insert path and keeps that Id.
                var existingDeliveryNote = await db.DeliveryNotes
                    .Include(f => f.DeliveryNoteItems)
                    .Include(f => f.DeliveryNotePrintCopies)
                    .Include(f => f.DeliveryNoteAdvances)
                    .FirstOrDefaultAsync(a => a.Id == command.DeliveryNote.Id, cancellationToken);
                if (!string.IsNullOrEmpty(command.DeliveryNote.Id) && existingDeliveryNote is not null)
                {
                    // ??= keeps any status already stored and only fills one in when the stored
                    // value is null.
                    existingDeliveryNote.SynchronizationStatus ??=
                        command.DeliveryNote.SynchronizationStatus ??
                        (string.IsNullOrWhiteSpace(command.DeliveryNote.DeliveryNoteBackendNumber) ? SynchronizationStatus.FullSync : SynchronizationStatus.FullSync);

                    UpdateDeliveryNoteEntity(existingDeliveryNote, command.DeliveryNote);

                    // Items are replaced before the single SaveChangesAsync, so the field changes
                    // and the item changes are written together.
                    ReplaceDeliveryNoteItems(db, existingDeliveryNote, command.DeliveryNote.Items);

                    await db.SaveChangesAsync(cancellationToken);

                    var dto = MapEntityToDto(existingDeliveryNote);

                    // The shop must match on both ShopId and the note's CustomerId as
                    // LegalPersonId. If none matches, dto.Shop keeps whatever MapEntityToDto set.
                    var shop = await db.Shops.FirstOrDefaultAsync(f =>
                        f.ShopId == existingDeliveryNote.ShopId && f.LegalPersonId == existingDeliveryNote.CustomerId, cancellationToken);
                    if (shop is not null)
                    {
                        dto.Shop = Mapper.Map<Common.DTOs.ShopDto>(shop);
                    }

                    return Result<Common.DTOs.Document.DeliveryNote.DeliveryNoteDto>.Success(dto);
                }

                var deliveryNote = Mapper.Map<Core.Domain.Client.Entities.DeliveryNote.DeliveryNote>(command.DeliveryNote);

                if (string.IsNullOrEmpty(deliveryNote.Id))
                {
                    deliveryNote.Id = GuidHelper.GetUUID();
                    // The generated Id is also written back to the command DTO, so the caller's
                    // object carries the new Id.
                    command.DeliveryNote.Id = deliveryNote.Id;

                    foreach (var deliveryNoteItem in deliveryNote.DeliveryNoteItems)
                    {
                        deliveryNoteItem.DeliveryNoteId = deliveryNote.Id;
                    }

                    foreach (var printCopy in deliveryNote.DeliveryNotePrintCopies)
                    {
                        printCopy.DeliveryNoteId = deliveryNote.Id;
                    }
                }

                // A number of null or 0 both count as unassigned. If the query does not succeed,
                // the number stays as it was.
                if (!deliveryNote.DeliveryNoteNumber.HasValue ||
                    deliveryNote.DeliveryNoteNumber == 0)
                {
                    var response = await Mediator.Send(
                        new GetDeliveryNoteNumberQuery
                        {
                            BusinessPremiseID = AppContext.CurrentPosDevice?.BusinessPremiseID ?? string.Empty,
                            ElectronicDeviceID = AppContext.CurrentPosDevice?.ElectronicDeviceID ?? string.Empty,
                            IncludeDraft = false,
                            Year = deliveryNote.Year
                        },
                        cancellationToken);

                    if (response is { Succeeded: true })
                    {
                        deliveryNote.DeliveryNoteNumber = response.Data?.NextDeliveryNoteNumber;
                    }
                }

                // The note's own premise and device Ids win. With no current device, an empty Id
                // falls back to an empty string.
                deliveryNote.BusinessPremiseId =
                    string.IsNullOrEmpty(deliveryNote.BusinessPremiseId)
                        ? AppContext.CurrentPosDevice?.BusinessPremiseID ?? string.Empty
                        : deliveryNote.BusinessPremiseId;

                deliveryNote.ElectronicDeviceId =
                    string.IsNullOrEmpty(deliveryNote.ElectronicDeviceId)
                        ? AppContext.CurrentPosDevice?.ElectronicDeviceID ?? string.Empty
                        : deliveryNote.ElectronicDeviceId;

                // Null text fields are stored as empty strings.
                deliveryNote.AccountingBookGroup ??= string.Empty;
                deliveryNote.Analytic ??= string.Empty;
                deliveryNote.Clerk ??= string.Empty;
                deliveryNote.CostCenter ??= string.Empty;
                deliveryNote.CostUnit ??= string.Empty;
                deliveryNote.DeliveryNoteBackendNumber ??= string.Empty;
                deliveryNote.DeliveryNoteText ??= string.Empty;

                // The incoming price segment is always overwritten by the configured default. For
                // example, a default of null gives "" and source None, and a non-empty default
                // gives source Default. The discount group below follows the same rule.
                deliveryNote.PriceSegmentId = ParameterLoader.CommonParameters.DefaultDeliveryNotePriceSegmentId ?? string.Empty;
                deliveryNote.PriceSegmentSource = string.IsNullOrEmpty(deliveryNote.PriceSegmentId)
                    ? DeliveryNoteSuggestionSource.None
                    : DeliveryNoteSuggestionSource.Default;

                deliveryNote.DiscountGroup = ParameterLoader.CommonParameters.DefaultDeliveryNoteDiscountGroupId ?? string.Empty;
                deliveryNote.DiscountGroupSource = string.IsNullOrEmpty(deliveryNote.DiscountGroup)
                    ? DeliveryNoteSuggestionSource.None
                    : DeliveryNoteSuggestionSource.Default;

                db.DeliveryNotes.Add(deliveryNote);

                await db.SaveChangesAsync(cancellationToken);

                // Unlike the update path, this result does not look up a shop.
                return Result<Common.DTOs.Document.DeliveryNote.DeliveryNoteDto>.Success(MapEntityToDto(deliveryNote));
            }
            catch (Exception ex)
            {
                // Any exception thrown inside the try block, including a failed save, is returned
                // as a Failure that carries only the exception message.
                return Result<Common.DTOs.Document.DeliveryNote.DeliveryNoteDto>.Failure(ex.Message);
            }
        }
}
