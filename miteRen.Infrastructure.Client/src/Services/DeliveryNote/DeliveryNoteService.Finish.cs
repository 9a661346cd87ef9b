using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using miteRen.Common;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.Enumerations;
using miteRen.Common.Localization;
using miteRen.Core.Application.Client.Features.DeliveryNote.Commands;
using miteRen.Core.Application.Client.Features.DeliveryNote.Queries;
using miteRen.Core.Application.Client.Features.DeliveryNote.Services;
using miteRen.Core.Domain.Client.Entities.DeliveryNote;
using miteRen.Infrastructure.Client.Persistence.App;
using miteRen.Logger;
using Microsoft.EntityFrameworkCore;

namespace miteRen.Infrastructure.Client.Services.DeliveryNote
{
    public partial class DeliveryNoteService : IDeliveryNoteService
    {
        public async Task<DeliveryNoteDto> FinishDeliveryNote(FinishDeliveryNoteCommand command, CancellationToken cancellationToken)
        {
            try
            {
                await using var context = await DbFactory.CreateDbContextAsync(cancellationToken);

                var deliveryNote = await context.DeliveryNotes
                    .Include(i => i.DeliveryNoteItems)
                    .FirstOrDefaultAsync(f => f.Id == command.Id, cancellationToken)
                    ?? throw new UserFriendlyException("Delivery note does not exist!", Loc.GetExceptionDeliveryNoteNotExist());

                //already closed
                if (deliveryNote.DocumentStatus is DocumentStatus.Completed)
                    return null;

                deliveryNote.IssueDateTime = DateTime.Now;
                // Year must come from IssueDateTime before the number query below, because the
                // numbering sequence is keyed on it.
                deliveryNote.Year = deliveryNote.IssueDateTime.GetValueOrDefault().Year;
                deliveryNote.DocumentStatus = DocumentStatus.Completed;
                deliveryNote.SynchronizationStatus = SynchronizationStatus.FullSync;

                // The highest number is read only among Permanent notes of the same year, premise
                // and device, so each of those combinations numbers independently; the current
                // note is still Draft in the database until SaveChangesAsync, so it is not counted
                // here.
                var deliveryNoteNumberLast = await context.DeliveryNotes.AsNoTracking().Where(f => f.Year == deliveryNote.Year && f.BusinessPremiseId == deliveryNote.BusinessPremiseId && f.ElectronicDeviceId == deliveryNote.ElectronicDeviceId && f.DocumentStatus == DocumentStatus.Completed)
                        .MaxAsync(m => m.DeliveryNoteNumber, cancellationToken: cancellationToken);

                // MaxAsync over a nullable number yields null when no note matches, so the first
                // note of a year gets 0 + 1 = 1; a previous maximum of 41 gives 42.
                var deliveryNoteNumber = (deliveryNoteNumberLast ?? 0) + 1;

                deliveryNote.DeliveryNoteNumber = deliveryNoteNumber;

                //decrement inventory quantity
                foreach (var item in deliveryNote.DeliveryNoteItems)
                {
                    // Items whose code has no inventory row are skipped, and quantities can go
                    // below zero because nothing limits the subtraction.
                    var inventory = context.Inventory
                        .Where(w => w.ItemCode == item.ItemCode)
                        .FirstOrDefault();

                    if (inventory != null)
                        inventory.InventoryQuantity -= item.Quantity;
                }

                // With no cashier logged in, CashierId keeps whatever value it already held.
                if (RegisterLoginService.CurrentCashier != null)
                {
                    deliveryNote.CashierId = RegisterLoginService.CurrentCashier.Id;
                }

                // The number, status, cashier and inventory changes are all written in this single
                // save, so a failure leaves none of them stored.
                await context.SaveChangesAsync(cancellationToken);

                // Mapping happens after the save so the DTO carries the assigned number and final
                // status.
                var mapped = MapEntityToDto(deliveryNote);

                //load components for composite Items
                foreach (var item in mapped.Items)
                {
                    var components = deliveryNote.DeliveryNoteItems
                        .Where(f => f.Id.Equals(item.Id))?.FirstOrDefault()?.ComponentItems;
                    if (components != null)
                    {
                        item.SubItems = Mapper.Map<List<DeliveryNoteItem>, List<DeliveryNoteItemDto>>(components);
                    }
                }

                return mapped;
            }
            catch (UserFriendlyException ex) { throw; }
            catch (Exception ex) { throw new UserFriendlyException(ex.Message, Loc.GetDeliveryNotesErrorFinish()); }
        }

#if REPEAT_BUILT_FROM_DeliveryNoteService_ComponentItems // repeat: the build takes this member from DeliveryNoteService.ComponentItems.cs
        public async IAsyncEnumerable<DeliveryNoteItemDto> GetDeliveryNoteComponentItemsAsync(GetDeliveryNoteComponentItemsQuery query, [EnumeratorCancellation] CancellationToken cancellationToken)
        {
            await using var context = await DbFactory.CreateDbContextAsync(cancellationToken);

            var deliveryNote = await context.DeliveryNotes
                .Include(i => i.DeliveryNoteItems)
                .ThenInclude(c => c.Item)
                .FirstOrDefaultAsync(f => f.Id == query.DeliveryNoteId, cancellationToken)
                ?? throw new UserFriendlyException("Delivery note does not exist!", Loc.GetExceptionDeliveryNoteNotExist());

            var mapped = MapEntityToDto(deliveryNote);

            //taking sub items
            foreach (var deliveryNoteItem in deliveryNote.DeliveryNoteItems)
            {
                var item = mapped.Items.FirstOrDefault(f => f.Id.Equals(deliveryNoteItem.Id));

                foreach (var subItem in deliveryNoteItem.ComponentItems)
                {
                    //find price from main item
                    var foundItem = await context.Items.FirstOrDefaultAsync(f => f.ItemCode == subItem.ItemCode, cancellationToken);
                    // ParentDocumentItemId ties each component back to the mapped line it belongs
                    // to.
                    var subItemDto = new DeliveryNoteItemDto()
                    {
                        ItemCode = subItem.ItemCode,
                        RetailPrice = subItem.RetailPriceAmount,
                        RetailVATCategoryCode = foundItem != null ? foundItem.RetailVATCategoryCode : "",
                        Quantity = subItem.QuantityMultiplier,
                        VATRate = subItem.VATRate,
                        ParentDocumentItemId = item.Id
                    };

                    yield return subItemDto;
                }
            }
        }
#endif
    }
}
