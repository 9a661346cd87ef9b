/*
 * Converts delivery notes between stored entities and DTOs, and rebuilds a note's item rows from
 * edited DTOs. ReplaceDeliveryNoteItems removes the note's current items from the context and adds
 * freshly mapped ones. Head items link to the note, and component items link only to their head
 * through CompoundId. MapEntityToDto resolves code-table ids through CodeTableCacheService and
 * maps only head-level items. FindDraftDeliveryNoteAsync loads a draft with its related rows and
 * fills each head's SubItems from the same loaded item list. Saving is left to whoever calls
 * ReplaceDeliveryNoteItems, since no changes are saved here.
 */
using AutoMapper;
using miteRen.Common;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.Enumerations;
using miteRen.Common.Utils;
using miteRen.Core.Application.Client.Features.DeliveryNote.Commands;
using miteRen.Core.Application.Client.Features.DeliveryNote.Queries;
using miteRen.Core.Application.Client.Features.DeliveryNote.Services;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Core.Domain.Client.Entities.DeliveryNote;
using miteRen.Infrastructure.Client.Persistence.App;
using Microsoft.EntityFrameworkCore;
using System.Diagnostics.CodeAnalysis;

namespace miteRen.Infrastructure.Client.Services.DeliveryNote;

public partial class DeliveryNoteService : IDeliveryNoteService
{
    /// <summary>
    /// Only the rows currently held in deliveryNote.DeliveryNoteItems are marked for deletion, so
    /// that collection must hold the note's existing items when this is called; the deletes and the
    /// inserts below take effect together on the caller's next save.
    /// </summary>
    internal void ReplaceDeliveryNoteItems(
        PosDbContext dbContext,
        Core.Domain.Client.Entities.DeliveryNote.DeliveryNote deliveryNote,
        IEnumerable<DeliveryNoteItemDto> updatedItems ) {
        
        // Replace related doc items
        dbContext.DeliveryNoteItems.RemoveRange(deliveryNote.DeliveryNoteItems);  

        // Holds head items only; it becomes both the note's new item collection and the set handed
        // to AddRange.
        List<DeliveryNoteItem> updatedDeliveryNoteDictionaryItems = [];    
        
        foreach(var updatedItem in updatedItems ) {

            // Each mapped entity gets a new id and has its links overwritten, so no id or parent
            // link carried in the DTO survives; a new key also avoids clashing with a removed row
            // of the same key still tracked as deleted in this context.
            var updatedEntity = Mapper.Map<DeliveryNoteItem>( updatedItem );
            updatedEntity.Id = GuidHelper.GetUUID();
            updatedEntity.DeliveryNoteId = deliveryNote.Id;
            updatedEntity.DeliveryNote = deliveryNote;
            // A head item has no compound parent, and its component list is rebuilt from scratch
            // below rather than taken from the mapping.
            updatedEntity.CompoundId = null;
            updatedEntity.CompoundItem = null;
            updatedEntity.ComponentItems = [];

            foreach(var componentItem in updatedItem.SubItems ) {

                // A component is tied to its head, not to the note: DeliveryNoteId and
                // DeliveryNote are cleared and only CompoundId and CompoundItem are set.
                var updatedComponentEntity = Mapper.Map<DeliveryNoteItem>( componentItem );
                updatedComponentEntity.Id = GuidHelper.GetUUID();
                updatedComponentEntity.DeliveryNoteId = null;
                updatedComponentEntity.DeliveryNote = null;
                // Uses the head's id assigned above, so the head must get its new id before any of
                // its components are built.
                updatedComponentEntity.CompoundId = updatedEntity.Id;
                updatedComponentEntity.CompoundItem = updatedEntity;

                updatedEntity.ComponentItems.Add( updatedComponentEntity );                
            }
            
            updatedDeliveryNoteDictionaryItems.Add( updatedEntity );
        }
            
        // Only heads are added directly; EF Core also tracks entities reachable through
        // ComponentItems, so two heads with three components in total lead to five inserted rows.
        deliveryNote.DeliveryNoteItems = updatedDeliveryNoteDictionaryItems;
        dbContext.DeliveryNoteItems.AddRange( updatedDeliveryNoteDictionaryItems );
    }
    
    /// <summary>
    /// Each lookup takes the first cached entry with a matching key and yields null when none
    /// matches, while the raw id is still copied into the DTO. Warehouses are matched on Code, the
    /// other tables on Id.
    /// </summary>
    private DeliveryNoteDto MapEntityToDto( Core.Domain.Client.Entities.DeliveryNote.DeliveryNote entity ) {
        
        var shop = CodeTableCacheService.Shops.FirstOrDefault( f => f.Id == entity.ShopId );
        var accountingBookGroup = CodeTableCacheService.AccountingBookGroups.FirstOrDefault( f => f.Id == entity.AccountingBookGroup );
        var costCenter = CodeTableCacheService.CostCenters.FirstOrDefault( f => f.Id == entity.CostCenter );
        var costUnit = CodeTableCacheService.CostUnits.FirstOrDefault( f => f.Id == entity.CostUnit );
        var clerk = CodeTableCacheService.Clerks.FirstOrDefault( f => f.Id == entity.Clerk );
        var analytic = CodeTableCacheService.Analytics.FirstOrDefault( f => f.Id == entity.Analytic );
        var warehouse = CodeTableCacheService.Warehouses.FirstOrDefault( f => f.Code == entity.WarehouseId );
        var consignmentWarehouse = CodeTableCacheService.Warehouses.FirstOrDefault( f => f.Code == entity.ConsignmentWarehouseId );
        var orderBook = CodeTableCacheService.OrderBooks.FirstOrDefault( f => f.Id == entity.OrderBookId );

        // A missing DeliveryNoteNumber becomes 0. With no stored SynchronizationStatus, a blank
        // backend number gives FullSync and any other value gives Synchronized. Items keeps only
        // rows whose CompoundId is null, and their SubItems are not filled here. Advances, Items
        // and PrintCopies become empty lists when their collections are null.
        DeliveryNoteDto documentDto = new() {
            Id = entity.Id,
            BusinessPremiseId = entity.BusinessPremiseId,
            CustomerAddress = entity.CustomerAddress,
            CustomerCity = entity.CustomerCity,
            CustomerCountry = entity.CustomerCountry,
            CustomerEMail = entity.CustomerEMail,
            CustomerGSM = entity.CustomerGSM,
            CustomerIBANNumber = entity.CustomerIBANNumber,
            CustomerId = entity.CustomerId,
            CustomerName = entity.CustomerName,
            CustomerPhoneNumber = entity.CustomerPhoneNumber,
            CustomerPost = entity.CustomerPost,
            CustomerRegistrationNumber = entity.CustomerRegistrationNumber,
            CustomerStreetNumber = entity.CustomerStreetNumber,
            CustomerTempId = entity.CustomerTempId,
            CustomerVAT = entity.CustomerVAT,
            CustomerVATLiability = entity.CustomerVATLiability,
            CustomerTypeId = entity.CustomerTypeId,
            DeliveryNoteDate = entity.DeliveryNoteDate,
            DeliveryNoteText = entity.DeliveryNoteText,
            DeliveryNoteNumber = entity.DeliveryNoteNumber ?? 0,
            DeliveryNoteBackendNumber = entity.DeliveryNoteBackendNumber,
            DraftName = entity.DraftName,
            ElectronicDeviceId = entity.ElectronicDeviceId,
            PaymentInDays = entity.PaymentInDays,
            SaveToCodeTable = entity.SaveToCodeTable,
            Shop = shop,
            RecipientName = entity.RecipientName,
            RecipientName2 = entity.RecipientName2,
            RecipientAddress = entity.RecipientAddress,
            RecipientPost = entity.RecipientPost,
            TransactionType = entity.TransactionType,
            Year = entity.Year,
            WarehouseId = entity.WarehouseId,
            AccountingBookGroup = accountingBookGroup,            
            CostCenter = costCenter,
            CostUnit = costUnit,
            Clerk = clerk,
            WorkOrder = entity.WorkOrder,
            Analytic = analytic,            
            AccountingBookGroupId = entity.AccountingBookGroup,
            AccountingBookGroupSource = entity.AccountingBookGroupSource,
            CostCenterId = entity.CostCenter,
            CostCenterSource = entity.CostCenterSource,
            CostUnitId = entity.CostUnit,
            ClerkId = entity.Clerk,
            ClerkSource = entity.ClerkSource,
            AnalyticId = entity.Analytic,
            PaymentMethodType = entity.PaymentMethodType,
            DiscountPercent = entity.DiscountPercent,
            DiscountPercent2 = entity.DiscountPercent2,
            DiscountPercent3 = entity.DiscountPercent3,
            CalculateFromVAT = entity.CalculateFromVAT,
            Advances = entity.DeliveryNoteAdvances != null ? Mapper.Map<List<Core.Domain.Client.Entities.DeliveryNote.DeliveryNoteAdvance>, List<AdvanceDto>>( entity.DeliveryNoteAdvances ) : [],
            CashierId = entity.CashierId,
            CustomerDiscount = entity.CustomerDiscount,
            DocumentStatus = entity.DocumentStatus,
            IssueDateTime = entity.IssueDateTime,
            Items = entity.DeliveryNoteItems != null ? Mapper.Map<List<Core.Domain.Client.Entities.DeliveryNote.DeliveryNoteItem>, List<DeliveryNoteItemDto>>( [.. entity.DeliveryNoteItems.Where( f => f.CompoundId == null )] ) : [],
            PrintCopies = entity.DeliveryNotePrintCopies != null ? Mapper.Map<List<Core.Domain.Client.Entities.DeliveryNote.DeliveryNotePrintCopy>, List<Common.DTOs.Document.DocumentPrintCopyDto>>( entity.DeliveryNotePrintCopies ) : [],
            SynchronizationStatus = entity.SynchronizationStatus ?? ( string.IsNullOrWhiteSpace( entity.DeliveryNoteBackendNumber ) ? SynchronizationStatus.FullSync : SynchronizationStatus.Synchronized ),
            Warehouse = warehouse,            
            ConsignmentWarehouseId = entity.ConsignmentWarehouseId,
            ConsignmentWarehouseSource = entity.ConsignmentWarehouseSource,
            ConsignmentWarehouse = consignmentWarehouse,
            OrderBookId = entity.OrderBookId,
            OrderBook = orderBook,
            Consignation = entity.Consignation,
            DiscountGroup = entity.DiscountGroup,
            DiscountGroupSource = entity.DiscountGroupSource,
            PriceSegmentId = entity.PriceSegmentId,
            PriceSegmentSource = entity.PriceSegmentSource,
            InvoiceBookId = entity.InvoiceBookId,
            InvoiceBookSource = entity.InvoiceBookSource,
            Document = entity.Document
        };
        return documentDto;
    }

    /// <summary>
    /// The draft with its head-level items (each with its component items), advances and print
    /// copies; null when no draft has this id.
    /// </summary>
    private async Task<DeliveryNoteDto?> FindDraftDeliveryNoteAsync(string id, CancellationToken cancellationToken)
    {
        // A new context is created for each call and disposed when the method returns.
        await using var context = await DbFactory.CreateDbContextAsync(cancellationToken);
        // Loads without tracking, so the returned data is detached from any context. The filter
        // also requires Draft status, so a note with this id in any other status gives null just
        // like a missing one.
        var entity = await context.DeliveryNotes
            .Include(d => d.DeliveryNoteItems)
            .Include(d => d.DeliveryNoteAdvances)
            .Include(d => d.DeliveryNotePrintCopies)
            .AsNoTracking()
            .FirstOrDefaultAsync(f => f.Id == id && f.DocumentStatus == DocumentStatus.Draft, cancellationToken);
        if (entity == null)
        {
            return null;
        }

        var dto = MapEntityToDto(entity);
        // For each head in the DTO, components are found in the same loaded item list by matching
        // CompoundId to the head's id. For example, a head with id "A" receives every loaded row
        // whose CompoundId is "A".
        foreach (var item in dto.Items)
        {
            var subItems = entity.DeliveryNoteItems.Where(f => f.CompoundId == item.Id).ToList();
            item.SubItems = Mapper.Map<List<Core.Domain.Client.Entities.DeliveryNote.DeliveryNoteItem>, List<DeliveryNoteItemDto>>(subItems);
        }
        return dto;
    }

    /// <summary>
    /// A note that carries advances shows the coupon (prepaid) payment type.
    /// </summary>
    private static bool ResolveCouponPaymentType(DeliveryNoteDto deliveryNote) => deliveryNote.HasAdvances;
}
