using AutoMapper;
using Microsoft.EntityFrameworkCore;
using miteRen.Common;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.Enumerations;
using miteRen.Common.Extensions;
using miteRen.Core.Application.Client.Features.DeliveryNote.DTOs;
using miteRen.Core.Application.Client.Features.DeliveryNote.Queries;
using miteRen.Core.Application.Client.Features.DeliveryNote.Services;
using miteRen.Core.Domain.Client.Entities.DeliveryNote;
using miteRen.Infrastructure.Client.Persistence.App;

namespace miteRen.Infrastructure.Client.Services.DeliveryNote;

/// <summary>
/// Service for delivery note operations.
/// </summary>
public partial class DeliveryNoteService : IDeliveryNoteService
{
    /// <summary>
    /// Gets the next delivery note number for the specified year, business premise, and electronic device.
    /// Returns the maximum delivery note number + 1, or 1 if no delivery notes exist for the given year, business premise, and device.
    /// </summary>
    /// <param name="query">Query containing year, business premise ID, electronic device ID, and IncludeDraft flag</param>
    /// <param name="cancellationToken">Cancellation token</param>
    /// <returns>DeliveryNoteNumberDto containing the next delivery note number</returns>
    public async Task<DeliveryNoteNumberDto> GetDeliveryNoteNumber(
        GetDeliveryNoteNumberQuery query,
        CancellationToken cancellationToken = default)
    {
        // The context is created per call and disposed at the end, so no tracked state outlives
        // the query.
        await using var context = await DbFactory.CreateDbContextAsync(cancellationToken);

        // A number sequence is kept per year, premise and device; the same number can exist under
        // another device or year.
        var deliveryNotes = context.DeliveryNotes
            .AsNoTracking()
            .Where(f => f.Year == query.Year &&
                       f.BusinessPremiseId == query.BusinessPremiseID &&
                       f.ElectronicDeviceId == query.ElectronicDeviceID);

        // Without IncludeDraft only Valid notes count, so a higher number held by a note in any
        // other status is ignored and may be handed out again.
        if (!query.IncludeDraft)
        {
            deliveryNotes = deliveryNotes.Where(f => f.DocumentStatus == DocumentStatus.Completed);
        }

        // DeliveryNoteNumber is nullable, so an empty set gives null rather than throwing; null
        // then maps to current 0 and next 1. Example: notes 1..7 give current 7, next 8.
        var maxDeliveryNoteNumber = await deliveryNotes.MaxAsync(m => m.DeliveryNoteNumber, cancellationToken);

        return new DeliveryNoteNumberDto
        {
            Year = query.Year,
            BusinessPremiseID = query.BusinessPremiseID,
            ElectronicDeviceID = query.ElectronicDeviceID,
            CurrentDeliveryNoteNumber = maxDeliveryNoteNumber ?? 0,
            NextDeliveryNoteNumber = (maxDeliveryNoteNumber ?? 0) + 1
        };
    }

#if REPEAT_BUILT_FROM_DeliveryNoteService_UnsynchronizedNotes // repeat: the build takes this member from DeliveryNoteService.UnsynchronizedNotes.cs
    /// <inheritdoc />
    public async Task<IEnumerable<DeliveryNoteDto>> GetTempDeliveryNotesAsync(GetTempDeliveryNotesQuery request, CancellationToken cancellationToken = default)
    {
        var result = new List<DeliveryNoteDto>();
        await using var context = await DbFactory.CreateDbContextAsync(cancellationToken);

        // Only Temp notes of the given premise and device are loaded, in any year.
        var finalList = await context.DeliveryNotes
            .Where(m => m.DocumentStatus == DocumentStatus.Temp && m.BusinessPremiseId == request.PremiseId && m.ElectronicDeviceId == request.DeviceId)
            .IncludeAll()
            .AsNoTracking()
            .ToListAsync(cancellationToken);

        foreach (var item in finalList)
        {
            var itemMap = Mapper.Map<DeliveryNoteDto>(item);
            // Items are read per note, ordered by OrderNumber so the DTO list keeps line order;
            // this costs one query per note plus one per item.
            var finalItemList = await context.DeliveryNoteItems.Include(m => m.Item)
                .ThenInclude(m => m!.Tax)
                .AsNoTracking()
                .Where(m => m.DeliveryNoteId == item.Id)
                .OrderBy(m => m.OrderNumber)
                .ToListAsync(cancellationToken);

            var itemDtoList = new List<DeliveryNoteItemDto>();

            foreach (var itemModel in finalItemList)
            {
                var itemModelMap = Mapper.Map<DeliveryNoteItemDto>(itemModel);

                // Taxes are filtered on the mapped Id, so this relies on the mapping copying the
                // entity Id.
                var finalDeliveryNoteItemTaxList =
                    await context.DeliveryNoteItemTaxes.AsNoTracking().Where(m => m.DeliveryNoteItemId == itemModelMap.Id)
                        .ToListAsync(cancellationToken);
                itemModelMap.DeliveryNoteItemTaxes = Mapper.Map<List<DeliveryNoteItemTaxDto>>(finalDeliveryNoteItemTaxList);

                // DeliveryNoteItemId is set to the item's own Id after mapping, replacing whatever
                // the mapper put there.
                itemModelMap.DeliveryNoteItemId = itemModelMap.Id;
                itemModelMap.OriginalDocumentType = string.IsNullOrWhiteSpace("") ? "" : string.Empty;
                itemDtoList.Add(itemModelMap);
            }
            itemMap.DeliveryNoteItems = itemDtoList;
            result.Add(itemMap);
        }
        await context.DisposeAsync();
        return result;

    }
#endif
}
