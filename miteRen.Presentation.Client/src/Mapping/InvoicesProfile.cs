/*
 * Configures AutoMapper conversions for invoices in the client. Invoice list, search and lookup
 * queries become gRPC request messages, with dates turned into protobuf Timestamps. Invoice
 * command batches move their Invoices collection into the request's Invoice field, and some
 * payloads are sent as JSON text. Register model classes are also mapped to and from the shared
 * DTOs. Members that are not configured here are matched by name.
 */
using AutoMapper;
using Google.Protobuf.WellKnownTypes;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Core.Application.Client.Features.RPC.Invoices.Commands;
using miteRen.Core.Application.Client.Features.RPC.Invoices.Queries;
using miteRen.gRPC.Protos;
using miteRen.Presentation.Client.Model.Register;
using System.Text.Json;
using Timestamp = Google.Protobuf.WellKnownTypes.Timestamp;

namespace miteRen.Presentation.Client.Mapping
{
    public class InvoicesProfile : Profile
    {
        /// <summary>
        /// Every map is registered in this constructor, so a mapper built from this profile knows
        /// all of them at once.
        /// </summary>
        public InvoicesProfile()
        {
            // SpecifyKind only relabels the value as UTC and does not shift the clock, so a local
            // 10:00 is sent as 10:00 UTC. Timestamp.FromDateTime rejects a DateTime whose Kind is
            // not Utc, which is why the relabel is needed.
            CreateMap<GetInvoicesQuery, GetInvoiceRequest>()
           .ForMember(m => m.DateFrom, opt => opt.MapFrom(p => Timestamp.FromDateTime(DateTime.SpecifyKind(p.DateFrom, kind: DateTimeKind.Utc))))
           .ForMember(m => m.DateTo, opt => opt.MapFrom(p => Timestamp.FromDateTime(DateTime.SpecifyKind(p.DateTo, kind: DateTimeKind.Utc))))
           .ForMember(m => m.BusinessPremise, opt => opt.MapFrom(p => p.BusinessPremiseID))
           .ForMember(m => m.ElectronicDevice, opt => opt.MapFrom(p => p.ElectronicDeviceID))
           .ForMember(m => m.FursNumber, opt => opt.MapFrom(p => p.FURSNumber))
           .ForMember(m => m.IgnoreCreatedBy, opt => opt.MapFrom(p => p.IgnoreCreatedBy))
            ;

            // Search builds the same request type with the same member rules as the list query
            // above, so a change to one map should be copied to the other.
            CreateMap<SearchInvoicesQuery, GetInvoiceRequest>()
          .ForMember(m => m.DateFrom, opt => opt.MapFrom(p => Timestamp.FromDateTime(DateTime.SpecifyKind(p.DateFrom, kind: DateTimeKind.Utc))))
          .ForMember(m => m.DateTo, opt => opt.MapFrom(p => Timestamp.FromDateTime(DateTime.SpecifyKind(p.DateTo, kind: DateTimeKind.Utc))))
          .ForMember(m => m.BusinessPremise, opt => opt.MapFrom(p => p.BusinessPremiseID))
          .ForMember(m => m.ElectronicDevice, opt => opt.MapFrom(p => p.ElectronicDeviceID))
          .ForMember(m => m.FursNumber, opt => opt.MapFrom(p => p.FURSNumber))
          .ForMember(m => m.IgnoreCreatedBy, opt => opt.MapFrom(p => p.IgnoreCreatedBy))
           ;


            // The single-invoice lookup sends InternalInvoiceNumber as Number. Its source members
            // end in "Id", while the list queries use "ID".
            CreateMap<GetInvoiceQuery, GetFullInvoiceRequest>()
            .ForMember(m => m.Number, opt => opt.MapFrom(p => p.InternalInvoiceNumber))
            .ForMember(m => m.BusinessPremise, opt => opt.MapFrom(p => p.BusinessPremiseId))
            .ForMember(m => m.ElectronicDevice, opt => opt.MapFrom(p => p.ElectronicDeviceId))
            .ForMember(m => m.FursNumber, opt => opt.MapFrom(p => p.FURSNumber))
          ;

            // The invoice travels as JSON text built with default serializer options, so property
            // names keep their declared casing. The receiver must read it with matching names.
            CreateMap<SetLoyalityPointsCommand, SetLoyalityPointsRequest>()
           .ForMember(m => m.SerializedInvoice, opt => opt.MapFrom(p => JsonSerializer.Serialize(p.Invoice, new JsonSerializerOptions())))
           ;

            // The balances are cast to decimal explicitly because protobuf has no decimal type.
            CreateMap<LoyalityPoints, LoyalityPointsDto>()
          .ForMember(m => m.CustomerId, opt => opt.MapFrom(p => p.CustomerId))
          .ForMember(m => m.StartingBalance, opt => opt.MapFrom(p => (decimal)p.StartingBalance))
          .ForMember(m => m.NewBalance, opt => opt.MapFrom(p => (decimal)p.NewBalance))
          ;

            // Commands hold Invoices while requests hold Invoice, so the member has to be named
            // explicitly. Each element then goes through AutoMapper's map for its element type.
            CreateMap<SetInvoicesCommand, SetInvoicesRequest>()
            .ForMember(m => m.Invoice, opt => opt.MapFrom(p => p.Invoices))
            ;

            CreateMap<SetVoidInvoicesCommand, SetVoidInvoicesRequest>()
           .ForMember(m => m.Invoice, opt => opt.MapFrom(p => p.Invoices))
           ;

            CreateMap<SetFiscalizationInvoicesCommand, SetFiscalizationInvoicesRequest>()
         .ForMember(m => m.Invoice, opt => opt.MapFrom(p => p.Invoices))
         ;

            CreateMap<SetRegisterInvoicesCommand, SetRegisterInvoicesRequest>()
            .ForMember(m => m.Invoice, opt => opt.MapFrom(p => p.Invoices))
             ;

            // Payment commands are sent in the same SetInvoicesRequest shape as plain invoice
            // saves.
            CreateMap<SetPaymentInvoicesCommand, SetInvoicesRequest>()
            .ForMember(m => m.Invoice, opt => opt.MapFrom(p => p.Invoices))
             ;

            // Print-copy commands also reuse SetInvoicesRequest.
            CreateMap<SetPrintCopyInvoicesCommand, SetInvoicesRequest>()
          .ForMember(m => m.Invoice, opt => opt.MapFrom(p => p.Invoices))
           ;


            // Casting the enum sends its underlying integer value.
            CreateMap<GetItemCopyDocumentsQuery, GetItemCopyDocumentsRequest>()
            .ForMember(m => m.DocumentType, opt => opt.MapFrom(p => (int)p.DocumentType))
            ;

            // The document is sent as JSON text, the same way as the loyalty invoice above.
            CreateMap<GetItemCopyDocumentItemsQuery, GetItemCopyDocumentItemsRequest>()
            .ForMember(m => m.Document, opt => opt.MapFrom(p => JsonSerializer.Serialize(p.Document, new JsonSerializerOptions())))
             ;


            // ReverseMap registers both directions, matched by member name.
            CreateMap<InvoiceDto, miteRen.Presentation.Client.Model.Register.RegisterInvoice>().ReverseMap();
            CreateMap<InvoiceItemDto, RegisterInvoiceItem>().ReverseMap();
            // ReverseMap also inverts the two renamed members, so ItemCode fills Id and EAN fills
            // Barcode on the way back.
            CreateMap<miteRen.Common.DTOs.ItemDto, RegisterInvoiceItem>()
                .ForMember(m => m.ItemCode, opt => opt.MapFrom(p => p.Id))
                .ForMember(m => m.EAN, opt => opt.MapFrom(p => p.Barcode))
                .ReverseMap();
            // This map is one-way, and no reverse map is registered.
            CreateMap<InvoicePaymentDto, RegisterInvoicePayment>();
            // Copies the Customer-prefixed fields of a register invoice into a legal person.
            // Discount is taken from DiscountPercent and LoyalityCardValid from HasLoyalityCard.
            CreateMap<miteRen.Presentation.Client.Model.Register.RegisterInvoice, miteRen.Common.DTOs.LegalPersonDto>()
            .ForMember(m => m.Address, opt => opt.MapFrom(p => p.CustomerAddress))
            .ForMember(m => m.City, opt => opt.MapFrom(p => p.CustomerCity))
            .ForMember(m => m.CountryCode, opt => opt.MapFrom(p => p.CustomerCountry))
            .ForMember(m => m.Id, opt => opt.MapFrom(p => p.CustomerId))
            .ForMember(m => m.Name, opt => opt.MapFrom(p => p.CustomerName))
            .ForMember(m => m.PostCode, opt => opt.MapFrom(p => p.CustomerPost))
            .ForMember(m => m.RegistrationNumber, opt => opt.MapFrom(p => p.CustomerRegistrationNumber))
            .ForMember(m => m.StreetNumber, opt => opt.MapFrom(p => p.CustomerStreetNumber))
            .ForMember(m => m.VATLiability, opt => opt.MapFrom(p => p.CustomerVATLiability))
            .ForMember(m => m.VatNumber, opt => opt.MapFrom(p => p.CustomerVAT))
            .ForMember(m => m.Discount, opt => opt.MapFrom(p => p.DiscountPercent))
            .ForMember(m => m.IBANNumber, opt => opt.MapFrom(p => p.CustomerIBANNumber))
            .ForMember(m => m.EMail, opt => opt.MapFrom(p => p.CustomerEMail))
            .ForMember(m => m.PhoneNumber, opt => opt.MapFrom(p => p.CustomerPhoneNumber))
            .ForMember(m => m.GSM, opt => opt.MapFrom(p => p.CustomerGSM))
            .ForMember(m => m.IdentificationNumber, opt => opt.MapFrom(p => p.CustomerIdentificationNumber))
            .ForMember(m => m.LoyalityCardValid, opt => opt.MapFrom(p => p.HasLoyalityCard))
            ;
        }
    }
}
