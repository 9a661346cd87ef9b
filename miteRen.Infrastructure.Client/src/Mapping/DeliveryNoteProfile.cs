/*
 * Registers AutoMapper maps that turn delivery notes, their items, print copies and advances from
 * DTOs into client-side entities and back. On the way to the entity, recipient fields are blanked
 * when the DTO has no shop, nullable reference ids become empty strings, and after mapping each
 * item is linked back to the new note. On the way back to the DTO, the shop is rebuilt from its id
 * alone. Items and print copies are then mapped one by one through the same mapper, so that each
 * one carries the parent note's id. Separate maps cover the print-copy update DTO and advances.
 */
using System.Linq;
using AutoMapper;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.Enumerations;
using miteRen.Common.Utils;
using miteRen.Core.Domain.Client.Entities.DeliveryNote;

namespace miteRen.Infrastructure.Client.Mapping;

public class DeliveryNoteProfile : Profile
{
    public DeliveryNoteProfile()
    {
        // A SynchronizationStatus set on the DTO wins. Otherwise a DTO with a non-blank backend
        // number counts as Synchronized, and one whose backend number is null or whitespace counts
        // as FullSync. With no Shop, ShopId and all four recipient fields become empty strings,
        // even if the DTO carries recipient values.
        _ = CreateMap<DeliveryNoteDto, DeliveryNote>()
            .ForMember(m => m.SynchronizationStatus, opt => opt.MapFrom(p => p.SynchronizationStatus ?? (!string.IsNullOrWhiteSpace(p.DeliveryNoteBackendNumber)
                ? SynchronizationStatus.Synchronized
                : SynchronizationStatus.FullSync)))
            .ForMember(m => m.ShopId, opt => opt.MapFrom(p => p.Shop != null ? p.Shop.Id : string.Empty))
            .ForMember(m => m.RecipientName, opt => opt.MapFrom(p => p.Shop != null ? p.RecipientName : string.Empty))
            .ForMember(m => m.RecipientName2, opt => opt.MapFrom(p => p.Shop != null ? p.RecipientName2 : string.Empty))
            .ForMember(m => m.RecipientAddress, opt => opt.MapFrom(p => p.Shop != null ? p.RecipientAddress : string.Empty))
            .ForMember(m => m.RecipientPost, opt => opt.MapFrom(p => p.Shop != null ? p.RecipientPost : string.Empty))
            .ForMember(m => m.DeliveryNoteItems, opt => opt.MapFrom(p => p.Items))
            .ForMember(m => m.DeliveryNotePrintCopies, opt => opt.MapFrom(p => p.PrintCopies))
            .ForMember(m => m.DeliveryNoteAdvances, opt => opt.MapFrom(p => p.Advances))
            .ForMember(m => m.AccountingBookGroup, opt => opt.MapFrom(p => p.AccountingBookGroupId ?? string.Empty))
            .ForMember(m => m.Analytic, opt => opt.MapFrom(p => p.AnalyticId ?? string.Empty))
            .ForMember(m => m.Clerk, opt => opt.MapFrom(p => p.ClerkId ?? string.Empty))
            .ForMember(m => m.CostUnit, opt => opt.MapFrom(p => p.CostUnitId ?? string.Empty))
            .ForMember(m => m.CostCenter, opt => opt.MapFrom(p => p.CostCenterId ?? string.Empty))
            .AfterMap((_, dest) =>
            {
                // Runs after the member maps, so DeliveryNoteItems has already been filled from
                // Items. Each item gets a back-reference to this entity.
                dest.DeliveryNoteItems.ForEach(x => x.DeliveryNote = dest);
            })
            .AfterMap((source, dest) =>
            {
                // A null or empty DTO Id leaves each item's DeliveryNoteId null rather than an
                // empty string.
                dest.DeliveryNoteItems.ForEach(x => x.DeliveryNoteId = !string.IsNullOrEmpty(source.Id) ? source.Id : null);
            });

        // Shop becomes a ShopDto holding only the id, and a null ShopId gives an empty string.
        // Items and print copies are filled in the after-map steps below.
        _ = CreateMap<DeliveryNote, DeliveryNoteDto>()
            .ForMember(dto => dto.Shop, opt => opt.MapFrom(note => new ShopDto { Id = note.ShopId ?? string.Empty }))
            .ForMember(m => m.RecipientName, opt => opt.MapFrom(p => p.RecipientName))
            .ForMember(m => m.RecipientName2, opt => opt.MapFrom(p => p.RecipientName2))
            .ForMember(m => m.RecipientAddress, opt => opt.MapFrom(p => p.RecipientAddress))
            .ForMember(m => m.RecipientPost, opt => opt.MapFrom(p => p.RecipientPost))
            .ForMember(m => m.AccountingBookGroupId, opt => opt.MapFrom(p => p.AccountingBookGroup ?? string.Empty))
            .ForMember(m => m.AnalyticId, opt => opt.MapFrom(p => p.Analytic ?? string.Empty))
            .ForMember(m => m.ClerkId, opt => opt.MapFrom(p => p.Clerk ?? string.Empty))
            .ForMember(m => m.CostUnitId, opt => opt.MapFrom(p => p.CostUnit ?? string.Empty))
            .ForMember(m => m.CostCenterId, opt => opt.MapFrom(p => p.CostCenter ?? string.Empty))
            .ForMember(dto => dto.Id, opt => opt.MapFrom(p => p.Id))
            .ForMember(dto => dto.Advances, opt => opt.MapFrom(p => p.DeliveryNoteAdvances))
            .AfterMap((source, dest, context) =>
            {
                // Each item goes through the DeliveryNoteItem to DTO map. When its back-reference
                // is set, the parent note's Id overwrites whatever DeliveryNoteId that map
                // produced.
                dest.Items = [.. source.DeliveryNoteItems.Select(item =>
                {
                    var mappedItem = context.Mapper.Map<DeliveryNoteItemDto>(item);
                    if (item.DeliveryNote != null)
                    {
                        mappedItem.DeliveryNoteId = item.DeliveryNote.Id;
                    }
                    return mappedItem;
                })];
            })
            .AfterMap((source, dest, context) =>
            {
                // Follows the same pattern for print copies. The parent note's Id goes into the
                // generic DocumentId field only when the copy is linked to a note.
                dest.PrintCopies = [.. source.DeliveryNotePrintCopies.Select(item =>
                {
                    var result = context.Mapper.Map<DocumentPrintCopyDto>(item);
                    if (item.DeliveryNote != null)
                    {
                        result.DocumentId = item.DeliveryNote.Id;
                    }
                    return result;
                })];
            })
            ;

        // ComponentItems on the entity is not set from the DTO. The reverse item map below copies
        // members by matching names only.
        _ = CreateMap<DeliveryNoteItemDto, DeliveryNoteItem>()
            .ForMember(m => m.ComponentItems, opt => opt.Ignore())
            ;
        _ = CreateMap<DeliveryNoteItem, DeliveryNoteItemDto>();

        // DocumentId on the DTO corresponds to DeliveryNoteId on the entity. ReverseMap also
        // registers the entity to DTO direction, which the print-copy after-map above uses.
        _ = CreateMap<DocumentPrintCopyDto, DeliveryNotePrintCopy>()
                .ForMember(m => m.DeliveryNoteId, opt => opt.MapFrom(p => p.DocumentId))
                .ReverseMap();

        // Carries only identifying and status fields. DocumentStatus feeds DeliveryNoteStatus, and
        // the backend number feeds InternalDeliveryNoteNumber.
        _ = CreateMap<DeliveryNoteDto, DeliveryNoteUpdatePrintCopyDto>()
            .ForMember(m => m.Id, opt => opt.MapFrom(p => p.Id))
            .ForMember(m => m.DeliveryNoteNumber, opt => opt.MapFrom(p => p.DeliveryNoteNumber))
            .ForMember(m => m.DeliveryNoteStatus, opt => opt.MapFrom(p => p.DocumentStatus))
            .ForMember(m => m.InternalDeliveryNoteNumber, opt => opt.MapFrom(p => p.DeliveryNoteBackendNumber))
            .ForMember(m => m.SynchronizationStatus, opt => opt.MapFrom(p => p.SynchronizationStatus))
            .ForMember(m => m.Year, opt => opt.MapFrom(p => p.Year))
            .ReverseMap();

        // An advance with a null or empty AdvanceId gets a fresh id from GuidHelper, so every
        // mapped advance entity has an Id. Using becomes Amount.
        _ = CreateMap<AdvanceDto, DeliveryNoteAdvance>()
            .ForMember(m => m.Id, opt => opt.MapFrom(p => string.IsNullOrEmpty(p.AdvanceId) ? GuidHelper.GetUUID() : p.AdvanceId))
            .ForMember(m => m.AdvanceNumber, opt => opt.MapFrom(p => p.InternalNumber))
            .ForMember(m => m.AdvanceYear, opt => opt.MapFrom(p => p.Year))
            .ForMember(m => m.Amount, opt => opt.MapFrom(p => p.Using));
        // Mirrors the map above, except that the entity Id is copied as it is, with no id
        // generated.
        _ = CreateMap<DeliveryNoteAdvance, AdvanceDto>()
            .ForMember(m => m.AdvanceId, opt => opt.MapFrom(p => p.Id))
            .ForMember(m => m.InternalNumber, opt => opt.MapFrom(p => p.AdvanceNumber))
            .ForMember(m => m.Year, opt => opt.MapFrom(p => p.AdvanceYear))
            .ForMember(m => m.Using, opt => opt.MapFrom(p => p.Amount));
    }
}
