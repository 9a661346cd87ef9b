/*
 * Finds draft delivery notes for the current POS device that are still blank: no customer, items,
 * advances or discount. It opens its own context from DbFactory, loads matching rows without
 * tracking and maps each one to a DTO.
 */
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.Enumerations;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.DeliveryNote.Services;
using miteRen.Core.Application.Client.Features.DeliveryNote.Queries;
using miteRen.Core.Domain.Client.Entities.DeliveryNote;
using miteRen.Infrastructure.Client.Persistence.App;
using Microsoft.EntityFrameworkCore;

namespace miteRen.Infrastructure.Client.Services.DeliveryNote
{
    public partial class DeliveryNoteService : IDeliveryNoteService
    {
        public async Task<List<DeliveryNoteDto>> GetEmptyDraftDeliveryNotes(GetEmptyDraftDeliveryNotesQuery query, CancellationToken cancellationToken = default)
        {
            // The context is created per call and disposed when the method returns, so the
            // returned DTOs are not tied to it.
            await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);
            // Premise and device IDs come from the current device, so without one there is nothing
            // to filter by.
            if (AppContext.CurrentPosDevice != null)
            {
                // A discount of either 0 or null counts as no discount.
                var items = await dbContext.DeliveryNotes
                    .Include(i => i.DeliveryNoteItems)
                    .Include(i => i.DeliveryNoteAdvances)
                    .AsNoTracking()
                    .Where(f => f.DocumentStatus == DocumentStatus.Draft
                                 && f.BusinessPremiseId.Equals(AppContext.CurrentPosDevice.BusinessPremiseID)
                                 && f.ElectronicDeviceId.Equals(AppContext.CurrentPosDevice.ElectronicDeviceID)
                                 && f.DocumentStatus == DocumentStatus.Draft
                                 && string.IsNullOrEmpty(f.CustomerId)
                                 && !f.DeliveryNoteItems.Any()
                                 && !f.DeliveryNoteAdvances.Any()
                                 && (f.DiscountPercent == 0 || f.DiscountPercent == null)
                    ).ToListAsync(cancellationToken);

                return items.Select(MapEntityToDto).ToList();
            }
            else
            {
                // Callers get an empty list rather than null when no device is set.
                return new List<DeliveryNoteDto>();
            }
        }
    }
}
