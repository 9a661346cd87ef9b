/*
 * Loads the draft delivery notes of one business premise and electronic device, optionally limited
 * to one year and ordered newest first, and maps them to DTOs. A second query on the same per-call
 * context then fetches items whose CompoundId equals an id of a loaded item. Those items are
 * grouped by that id and attached as the SubItems of the matching items.
 */
using AutoMapper;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.Enumerations;
using miteRen.Core.Application.Client.Features.DeliveryNote.Queries;
using miteRen.Core.Application.Client.Features.DeliveryNote.Services;
using miteRen.Core.Domain.Client.Entities.DeliveryNote;
using miteRen.Infrastructure.Client.Persistence.App;
using miteRen.Infrastructure.Client.Services;
using Microsoft.EntityFrameworkCore;

namespace miteRen.Infrastructure.Client.Services.DeliveryNote;

public partial class DeliveryNoteService : IDeliveryNoteService
{
    public async Task<List<DeliveryNoteDto>> GetDraftDeliveryNotes(GetDraftDeliveryNotesQuery query, CancellationToken cancellationToken = default)
    {
        if (Mapper is null) throw new Exception("Mapper is null");
        await using var context = await DbFactory.CreateDbContextAsync(cancellationToken);

        var notesQuery = context.DeliveryNotes
            .Include(d => d.DeliveryNoteItems)
            .Include(d => d.DeliveryNoteAdvances)
            .AsNoTracking()
            .Where(f => f.DocumentStatus == DocumentStatus.Draft && f.BusinessPremiseId == query.BusinessPremiseID && f.ElectronicDeviceId == query.ElectronicDeviceID);

        // With no year given, drafts from every year are returned.
        if (query.Year.HasValue)
            notesQuery = notesQuery.Where(f => f.Year == query.Year);

        var notes = await notesQuery
            .OrderByDescending(d => d.DeliveryNoteDate)
            .ToListAsync(cancellationToken);

        var deliveryNoteDtos = notes.Select(MapEntityToDto).ToList();

        // Only top-level item ids are collected, so sub-items are filled one level deep.
        var idList = deliveryNoteDtos.SelectMany(dn => dn.Items).Select(i => i.Id).ToList();
        // With no items there is nothing to match, and the second query is skipped.
        if (idList.Count > 0)
        {
            var subItems = await context.DeliveryNoteItems
                .Where(f => !string.IsNullOrEmpty(f.CompoundId) && idList.Contains(f.CompoundId!))
                .ToListAsync(cancellationToken);

            var subItemsDictionary = subItems.GroupBy(f => f.CompoundId!)
                .ToDictionary(g => g.Key, g => Mapper.Map<List<DeliveryNoteItemDto>>(g.ToList()));

            foreach (var dn in deliveryNoteDtos)
                foreach (var item in dn.Items)
                    if (!string.IsNullOrEmpty(item.Id) && subItemsDictionary.TryGetValue(item.Id, out var childItems))
                        item.SubItems = childItems;
        }

        return deliveryNoteDtos;
    }
}
