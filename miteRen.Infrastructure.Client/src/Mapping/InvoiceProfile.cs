/*
 * AutoMapper configuration that converts invoice DTOs into client invoice entities, along with
 * their items, payments, print copies and the log records from each POS terminal type. It also
 * converts terminal logs into a shared log DTO and a terminal response model, and invoices or
 * payments into update and change records. The main invoice map first fills each child collection
 * by convention. After that, AfterMap steps link every child back to the new parent entity and
 * copy the DTO's id into it. Several maps create fresh UUIDs, so mapping the same source twice
 * gives different ids.
 */
using AutoMapper;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Extensions;
using miteRen.Common.Utils;
using System.Text.Json;
using miteRen.Device.Common.Model;
using miteRen.Core.Domain.Client.Entities.Invoice;
using InvoiceItem = miteRen.Core.Domain.Client.Entities.Invoice.InvoiceItem;
using Item = miteRen.Core.Domain.Client.Entities.Item;

namespace miteRen.Infrastructure.Client.Mapping;

/// <summary>
/// AutoMapper profile; every map is registered in the constructor and takes effect once the profile
/// is added to a mapper configuration.
/// </summary>
public class InvoiceProfile : Profile
{
    /// <summary>
    /// Each CreateMap call here adds one direction of a map, and ReverseMap adds the opposite
    /// direction.
    /// </summary>
    public InvoiceProfile()
    {
        // When the DTO has no Id (null or empty), the invoice entity gets a newly generated UUID.
        // The AfterMap steps below copy source.Id into the children, not the generated value.
        // Items receive null in that case, and the other children receive an empty string. Each
        // child collection is also relinked to dest, so navigation and foreign key agree after
        // mapping.
        CreateMap<InvoiceDto, Core.Domain.Client.Entities.Invoice.Invoice>()
            .ForMember(m => m.Id, opt => opt.MapFrom(p => !string.IsNullOrEmpty(p.Id) ? p.Id : GuidHelper.GetUUID()))
            .ForMember(m => m.DocumentStatus, opt => opt.MapFrom(p => p.DocumentStatus))
            .ForMember(m => m.InvoiceItems, opt => opt.MapFrom(p => p.Items))
            .ForMember(m => m.InvoicePayments, opt => opt.MapFrom(p => p.Payments))
            .ForMember(m => m.InvoicePaymentChanges, opt => opt.MapFrom(p => p.PaymentsChanges))
            .ForMember(m => m.InvoicePrintCopies, opt => opt.MapFrom(p => p.PrintCopies))
            .ForMember(m => m.InvoiceBankartPosTerminalLogs, opt => opt.MapFrom(p => p.PosTerminalLogs))
            .ForMember(m => m.InvoiceSIXPaymentsPosTerminalLogs, opt => opt.MapFrom(p => p.SIXPaymentsPosTerminalLogs))
            .ForMember(m => m.InvoiceLannezoPosTerminalLogs, opt => opt.MapFrom(p => p.LannezoPosTerminalLogs))
            .ForMember(m => m.InvoiceMonriPosTerminalLogs, opt => opt.MapFrom(p => p.MonriPosTerminalLogs))
            .AfterMap((_, dest) => dest.InvoiceItems.ForEach(x => x.Invoice = dest))
            .AfterMap((source, dest) => dest.InvoiceItems.ForEach(x => x.InvoiceId
                = !string.IsNullOrEmpty(source.Id) ? source.Id : null))
            .AfterMap((_, dest) => dest.InvoicePayments.ForEach(x => x.Invoice = dest))
            .AfterMap((source, dest) => dest.InvoicePayments.ForEach(x => x.InvoiceId
                = !string.IsNullOrEmpty(source.Id) ? source.Id : string.Empty))
            .AfterMap((_, dest) => dest.InvoicePaymentChanges.ForEach(x => x.Invoice = dest))
            .AfterMap((source, dest) => dest.InvoicePaymentChanges.ForEach(x => x.InvoiceId
                = !string.IsNullOrEmpty(source.Id) ? source.Id : string.Empty))
            .AfterMap((_, dest) => dest.InvoicePrintCopies.ForEach(x => x.Invoice = dest))
            .AfterMap((source, dest) => dest.InvoicePrintCopies.ForEach(x => x.InvoiceId
                = !string.IsNullOrEmpty(source.Id) ? source.Id : string.Empty))
            .AfterMap((_, dest) => dest.InvoiceBankartPosTerminalLogs.ForEach(x => x.Invoice = dest))
            .AfterMap((source, dest) => dest.InvoiceBankartPosTerminalLogs.ForEach(x => x.InvoiceId
                = !string.IsNullOrEmpty(source.Id) ? source.Id : string.Empty))
            .AfterMap((_, dest) => dest.InvoiceSIXPaymentsPosTerminalLogs.ForEach(x => x.Invoice = dest))
            .AfterMap((source, dest) => dest.InvoiceSIXPaymentsPosTerminalLogs.ForEach(x => x.InvoiceId
                = !string.IsNullOrEmpty(source.Id) ? source.Id : string.Empty))
            .AfterMap((_, dest) => dest.InvoiceLannezoPosTerminalLogs.ForEach(x => x.Invoice = dest))
            .AfterMap((source, dest) => dest.InvoiceLannezoPosTerminalLogs.ForEach(x => x.InvoiceId
                = !string.IsNullOrEmpty(source.Id) ? source.Id : string.Empty))
            .AfterMap((_, dest) => dest.InvoiceMonriPosTerminalLogs.ForEach(x => x.Invoice = dest))
            .AfterMap((source, dest) => dest.InvoiceMonriPosTerminalLogs.ForEach(x => x.InvoiceId
                = !string.IsNullOrEmpty(source.Id) ? source.Id : string.Empty))
            .AfterMap((source, dest) => {
                // A null or empty slip starts an empty list, and so does the JSON literal null,
                // because Deserialize returns null for it. Any other text must be a JSON array, or
                // deserialization throws.
                var posTerminalLogs = string.IsNullOrEmpty(source.PosTerminalSlip) ?
                    new List<object>() :
                    JsonSerializer.Deserialize<List<object>>(source.PosTerminalSlip) ?? new List<object>();
                // SIX slips are appended after the existing entries. For example, a
                // PosTerminalSlip of "[1]" with two SIX logs whose slips are "a" and "b" becomes
                // the array [1,"a","b"].
                posTerminalLogs.AddRange(source.SIXPaymentsPosTerminalLogs.Select(sixPaymentLog => sixPaymentLog.Slip));
                // This replaces whatever PosTerminalSlip value the convention mapping set, so the
                // entity always holds the merged array.
                dest.PosTerminalSlip = JsonSerializer.Serialize(posTerminalLogs);
            })
            .ResetOnlyNullValues(nameof(Core.Domain.Client.Entities.Invoice.Invoice.RefSalesBookInvoiceDate),
            nameof(Core.Domain.Client.Entities.Invoice.Invoice.RegisterSynced),
            nameof(Core.Domain.Client.Entities.Invoice.Invoice.RefInvoiceIssueDateTime))
            .ReverseMap();

        // SubItems become ComponentItems, and each component is then tied to its parent item.
        CreateMap<InvoiceItemDto, InvoiceItem>()
            .ForMember(m => m.BasePrice, opt => opt.MapFrom(p => p.BasePrice))
            .ForMember(m => m.ComponentItems, opt => opt.MapFrom(p => p.SubItems))
            .AfterMap((source, dest) =>
            {
                // This runs in AfterMap, after dest.Id has been mapped, so every component item
                // gets its parent's final id as CompoundId.
                foreach (var subItem in dest.ComponentItems)
                {
                    subItem.CompoundId = dest.Id;
                }
            })
            .ReverseMap();

        // Payment fields map by matching names in both directions.
        CreateMap<InvoicePaymentDto, InvoicePayment>()
            .ReverseMap();

        // One-way only; the opposite direction is declared at the end of the constructor.
        CreateMap<InvoiceChangesDto, InvoiceChanges>();

        // The terminal log DTOs map to their entity types by property name, in both directions.
        CreateMap<InvoicePosTerminalLogDto, InvoicePosTerminalLog>()
            .ReverseMap();
        CreateMap<InvoiceSIXPaymentsPosTerminalLogDto, InvoiceSIXPaymentsPosTerminalLog>()
           .ReverseMap();
        CreateMap<InvoiceLannezoPosTerminalLogDto, InvoiceLannezoPosTerminalLog>()
           .ReverseMap();
        CreateMap<InvoiceMonriPosTerminalLogDto, InvoiceMonriPosTerminalLog>()
          .ReverseMap();
        // Converts the ePay transaction response into a Monri log DTO by matching property names
        // only.
        CreateMap<Dratetia.ePay.Messages.ePayTrRsp, InvoiceMonriPosTerminalLogDto>();


        // TransactionFlag is "01" when AcquirerResponseCode is exactly "0" and "00" otherwise.
        // TerminalId fills both TerminalID and TIDNumber. InvoiceNumber fills both
        // SequentialNumber and TransactionNumber. Status fills both DisplayMessage and
        // TransactionStatus. The date becomes day-month-four-digit-year text, and the time becomes
        // 24-hour hour and minute without seconds. SignatureLinePrintFlag is always "0".
        CreateMap<InvoiceMonriPosTerminalLogDto, POSTerminalResponse>()
          .ForMember(m => m.TerminalID, opt => opt.MapFrom(p => p.TerminalId))
          .ForMember(m => m.TIDNumber, opt => opt.MapFrom(p => p.TerminalId))
          .ForMember(m => m.SequentialNumber, opt => opt.MapFrom(p => p.InvoiceNumber))
          .ForMember(m => m.TransactionFlag, opt => opt.MapFrom(p => p.AcquirerResponseCode.Equals("0") ? "01" : "00"))
          .ForMember(m => m.TransactionNumber, opt => opt.MapFrom(p => p.InvoiceNumber))
          .ForMember(m => m.BatchNumber, opt => opt.MapFrom(p => p.BatchNumber))
          .ForMember(m => m.TransactionDate, opt => opt.MapFrom(p => p.TransactionDate.ToString("ddMMyyyy")))
          .ForMember(m => m.TransactionTime, opt => opt.MapFrom(p => p.TransactionDate.ToString("HHmm")))
          .ForMember(m => m.TransactionAmount1, opt => opt.MapFrom(p => p.AuthorizedAmount))
          .ForMember(m => m.AmountCurrency, opt => opt.MapFrom(p => p.CurrencyLabel))
          .ForMember(m => m.CardNumber, opt => opt.MapFrom(p => p.PAN))
          .ForMember(m => m.ExpirationDate, opt => opt.MapFrom(p => p.CardExpirationDate))
          .ForMember(m => m.AuthorizationCode, opt => opt.MapFrom(p => p.AuthorizationSequence))
          .ForMember(m => m.MIDNumber, opt => opt.MapFrom(p => p.MID))
          .ForMember(m => m.DisplayMessage, opt => opt.MapFrom(p => p.Status))
          .ForMember(m => m.AcquirerName, opt => opt.MapFrom(p => p.AcquirerName))
          .ForMember(m => m.TransactionStatus, opt => opt.MapFrom(p => p.Status))
          .ForMember(m => m.PINBlock, opt => opt.MapFrom(p => p.PinBlock))
          .ForMember(m => m.CompanyName, opt => opt.MapFrom(p => p.CardName))
          .ForMember(m => m.SignatureLinePrintFlag, opt => opt.MapFrom(p => "0"))
          .ForMember(m => m.FullResponseCode, opt => opt.MapFrom(p => p.AcquirerResponseCode))
          .ReverseMap();

        // Each terminal-specific log maps into the common PosTerminalLogDto, and POSTerminal
        // records which terminal type produced it.
        CreateMap<InvoicePosTerminalLogDto, PosTerminalLogDto>()
          .ForMember(m => m.POSTerminal, opt => opt.MapFrom(p => POSTerminal.Bankart))
          .ReverseMap();

        // Same shape as the Bankart map, tagged as SIXPayments.
        CreateMap<InvoiceSIXPaymentsPosTerminalLogDto, PosTerminalLogDto>()
          .ForMember(m => m.POSTerminal, opt => opt.MapFrom(p => POSTerminal.SIXPayments))
          .ReverseMap();

        // Same shape again, tagged as Lannezo.
        CreateMap<InvoiceLannezoPosTerminalLogDto, PosTerminalLogDto>()
          .ForMember(m => m.POSTerminal, opt => opt.MapFrom(p => POSTerminal.Lannezo))
          .ReverseMap();

        // The Monri DTO's field names differ from the common DTO's, so amount, card, error and
        // transaction fields are mapped one by one. Slip holds the whole Monri log DTO serialized
        // as JSON with default serializer options.
        CreateMap<InvoiceMonriPosTerminalLogDto, PosTerminalLogDto>()
          .ForMember(m => m.Amount, opt => opt.MapFrom(p => p.AuthorizedAmount))
          .ForMember(m => m.CardName, opt => opt.MapFrom(p => p.CardName))
          .ForMember(m => m.Error, opt => opt.MapFrom(p => p.AuthorizationMessage))
          .ForMember(m => m.ErrorId, opt => opt.MapFrom(p => p.AcquirerResponseCode))
          .ForMember(m => m.Slip, opt => opt.MapFrom(
                    p => JsonSerializer.Serialize(p, new JsonSerializerOptions()))
          )
          .ForMember(m => m.TransactionId, opt => opt.MapFrom(p => p.AuthorizationSequence))
          .ForMember(m => m.When, opt => opt.MapFrom(p => p.TransactionDate))
          .ForMember(m => m.POSTerminal, opt => opt.MapFrom(p => POSTerminal.Monri))
          .ReverseMap();

        // Builds a change record from a payment. The record gets its own new UUID, keeps the
        // payment's id in PaymentId and is always tagged "O". This map is one-way.
        CreateMap<InvoicePayment, InvoiceChanges>()
            .ForMember(m => m.Id, opt => opt.MapFrom(p => GuidHelper.GetUUID()))
            .ForMember(m => m.PaymentId, opt => opt.MapFrom(p => p.Id))
            .ForMember(m => m.Amount, opt => opt.MapFrom(p => p.Amount))
            .ForMember(m => m.InvoiceId, opt => opt.MapFrom(p => p.InvoiceId))
            .ForMember(m => m.PaymentMethod, opt => opt.MapFrom(p => p.PaymentMethod))
            .ForMember(m => m.CardNumber, opt => opt.MapFrom(p => p.CardNumber))
            .ForMember(m => m.Tag, opt => opt.MapFrom(p => "O"));

        // A print copy's DocumentId becomes the entity's InvoiceId; ReverseMap carries it back the
        // other way.
        CreateMap<DocumentPrintCopyDto, InvoicePrintCopy>()
            .ForMember(m => m.InvoiceId, opt => opt.MapFrom(p => p.DocumentId))
            .ReverseMap();

        // The void update DTO maps by matching names.
        CreateMap<InvoiceDto, InvoiceUpdateVoidDto>()
            .ReverseMap();

        // Every mapping creates a new update record id, while the invoice's own id moves into
        // InvoiceId.
        CreateMap<InvoiceDto, InvoiceUpdateFiscalizationDto>()
            .ForMember(m => m.Id, opt => opt.MapFrom(p => GuidHelper.GetUUID()))
            .ForMember(m => m.InvoiceId, opt => opt.MapFrom(p => p.Id))
            .ForMember(m => m.BusinessPremiseId, opt => opt.MapFrom(p => p.BusinessPremiseId))
            .ForMember(m => m.ElectronicDeviceId, opt => opt.MapFrom(p => p.ElectronicDeviceId))
            .ReverseMap();

        // Follows the same id pattern as the fiscalization update: a new Id for the record, with
        // the invoice id kept in InvoiceId.
        CreateMap<InvoiceDto, InvoiceUpdateRegisterDto>()
            .ForMember(m => m.Id, opt => opt.MapFrom(p => GuidHelper.GetUUID()))
            .ForMember(m => m.InvoiceId, opt => opt.MapFrom(p => p.Id))
            .ReverseMap();

        // The print copy update DTO maps by matching names in both directions.
        CreateMap<InvoiceDto, InvoiceUpdatePrintCopyDto>()
            .ReverseMap();

        //From UI to Back API
        CreateMap<ItemDto, InvoiceItemDto>()
            .ForMember(m => m.Id, opt => opt.MapFrom(p => GuidHelper.GetUUID()))
            .ForMember(m => m.ItemCode, opt => opt.MapFrom(p => p.Id))
            .ForMember(m => m.Name, opt => opt.MapFrom(p => p.Name))
            .ForMember(m => m.MeasurementUnit, opt => opt.MapFrom(p => p.MeasurementUnit))
            .ForMember(m => m.ItemPrice, opt => opt.MapFrom(p => p.Price))
            .ReverseMap();

        //From Back API to UI
        CreateMap<InvoiceChanges, InvoiceChangesDto>();
    }
}
