using AutoMapper;
using Microsoft.EntityFrameworkCore;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Core.Application.Client.Features.DeliveryNote.DTOs;
using miteRen.Core.Application.Client.Features.DeliveryNote.Queries;
using miteRen.Core.Application.Client.Features.DeliveryNote.Services;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Infrastructure.Client.Persistence.App;

namespace miteRen.Infrastructure.Client.Services.DeliveryNote;

public partial class DeliveryNoteService : IDeliveryNoteService
{
#if REPEAT_BUILT_FROM_DeliveryNoteService_NumberQuery // repeat: the build takes this member from DeliveryNoteService.NumberQuery.cs
    /// <summary>
    /// Returns the highest local delivery note PosNumber; the query argument is not read.
    /// </summary>
    public async Task<DeliveryNoteNumberDto> GetDeliveryNoteNumberAsync(GetDeliveryNoteNumberQuery query, CancellationToken cancellationToken = default)
    {
        await using PosDbContext context = await DbFactory.CreateDbContextAsync(cancellationToken)!;
        // The cast to int? makes MaxAsync yield null on an empty table instead of throwing, so the
        // mapper must handle null.
        int? maxPosNumber = await context.DeliveryNoteHeaders!.MaxAsync(q => (int?)q.PosNumber, cancellationToken)!;
        return new DeliveryNoteMapper().DeliveryNoteHeaderToNumberDto(maxPosNumber);
    }
#endif

    /// <summary>
    /// Streams one line per component of the compound item; yields nothing when query.Item is null
    /// or the compound has no components.
    /// </summary>
    public async IAsyncEnumerable<DeliveryNoteItemDto> GetComponentItems(GetDeliveryNoteComponentItemsQuery query, [System.Runtime.CompilerServices.EnumeratorCancellation] CancellationToken cancellationToken = default) 
    {
        if(query.Item is not null)
        {
            var deliveryNoteItem = query.Item;
            if(deliveryNoteItem is not null)
            {
                // The context stays open for the whole enumeration, because each component needs a
                // second Items lookup.
                await using PosDbContext context = await DbFactory.CreateDbContextAsync(cancellationToken)!;
                await foreach (ComponentItem item in context.ComponentItems!.AsNoTracking().Where(f=>f.CompoundId!.Equals(deliveryNoteItem.ItemCode)).AsAsyncEnumerable().WithCancellation(cancellationToken))
                {
                    var itemEntity = await context.Items!.AsNoTracking().FirstOrDefaultAsync(f => f.Id!.Equals(item.ComponentId), cancellationToken);

                    if (itemEntity is not null)
                    {
                        var itemDto = Mapper.Map<ItemDto>(itemEntity);
                        var deliveryNoteItemDto = Mapper.Map<DeliveryNoteItemDto>(itemDto);
                        // Component quantity scales with the order, e.g. 3 ordered × 2 per
                        // compound gives 6.
                        deliveryNoteItemDto.Quantity = deliveryNoteItem.Quantity * item.Amount;
                        yield return deliveryNoteItemDto;
                    }
                    else
                    {
                        // One missing component item aborts the stream, but lines already yielded
                        // stay with the caller.
                        throw new InvalidOperationException(Loc.GetItemsComponentItemsItemNotFound(item?.ComponentId));
                    }
                }
            }
        }
    }
}
