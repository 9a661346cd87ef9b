/*
 * Returns the completed delivery notes that are not yet synchronized, optionally filtered by a
 * search term, as DTOs. A note qualifies when its synchronization status is set but not
 * Synchronized, or when it has no status and a blank backend number. One database context serves
 * the whole call: notes are read untracked along with their items, print copies and advances,
 * converted by MapEntityToDto, and then each item gets its sub-items from a separate query.
 */
using AutoMapper;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.Enumerations;
using miteRen.Core.Application.Client.Features.DeliveryNote.Queries;
using miteRen.Core.Application.Client.Features.DeliveryNote.Services;
using miteRen.Core.Domain.Client.Entities.DeliveryNote;
using miteRen.Infrastructure.Client.Persistence.App;
using Microsoft.EntityFrameworkCore;

namespace miteRen.Infrastructure.Client.Services.DeliveryNote;

public partial class DeliveryNoteService : IDeliveryNoteService
{
    public async Task<IEnumerable<DeliveryNoteDto>> GetDeliveryNotesWithTempId(GetTempDeliveryNotesQuery request, CancellationToken cancellationToken)
    {
        var dList = new List<DeliveryNoteDto>();
        // The term is uppercased once here and matched as is below; an empty term lets every note
        // pass the search filter.
        var searchQuery = request.SearchQuery.ToUpper();
        
        // The context stays open until the method returns, because the per-item sub-item queries
        // reuse it.
        await using var db = await DbFactory.CreateDbContextAsync(cancellationToken);
        
        var query = db.DeliveryNotes.AsNoTracking();
        
        // Apply search filter at database level
        query = query.Where(f =>
            string.IsNullOrEmpty(searchQuery) ||
            f.CustomerName.Contains(searchQuery) ||
            f.CustomerAddress.Contains(searchQuery) ||
            f.DeliveryNoteNumber.GetValueOrDefault().ToString().Contains(searchQuery) ||
            f.DeliveryNoteBackendNumber.Contains(searchQuery) ||
            f.DeliveryNoteDate.ToString().Contains(searchQuery));
        
        // Apply complex filter logic
        query = query.Where(f => 
            f.DocumentStatus == DocumentStatus.Completed &&
            ((f.SynchronizationStatus != null && f.SynchronizationStatus != SynchronizationStatus.Synchronized) ||
             (f.SynchronizationStatus == null && string.IsNullOrWhiteSpace(f.DeliveryNoteBackendNumber))));
        
        var entities = await query
            .Include(i => i.DeliveryNoteItems)
            .Include(i => i.DeliveryNotePrintCopies)
            .Include(i => i.DeliveryNoteAdvances)
            .ToListAsync(cancellationToken);
        
        foreach (var entity in entities)
        {
            var dto = MapEntityToDto(entity);

            foreach (var item in dto.Items)
            {
                // Sub-items are items whose CompoundId equals this item's Id, so a note with 5
                // items issues 5 extra queries.
                var subItems = await db.DeliveryNoteItems
                    .AsNoTracking()
                    .Where(f => f.CompoundId != null && f.CompoundId.Equals(item.Id))
                    .ToListAsync(cancellationToken);

                // Overwrites any SubItems that MapEntityToDto set.
                item.SubItems = Mapper.Map<List<DeliveryNoteItem>, List<DeliveryNoteItemDto>>(subItems);
            }
            
            dList.Add(dto);
        }

        return dList;
    }
}
