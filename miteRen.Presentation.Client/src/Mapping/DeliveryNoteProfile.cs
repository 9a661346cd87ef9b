/*
 * AutoMapper configuration for delivery notes. It turns application-layer commands and queries
 * into gRPC request messages, and converts between the client's register model and the shared DTOs
 * in both directions where ReverseMap is used. AutoMapper registers all maps when it builds this
 * profile, and callers then pick a map by its source and destination type pair. Explicit ForMember
 * calls override AutoMapper's name matching, and any member left unconfigured is matched by name.
 */
using AutoMapper;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.Utils;
using miteRen.Core.Application.Client.Features.RPC.DeliveryNotes.Commands;
using miteRen.Core.Application.Client.Features.RPC.DeliveryNotes.Queries;
using miteRen.gRPC.Protos;
using miteRen.Presentation.Client.Model.Register.DeliveryNote;

namespace miteRen.Presentation.Client.Mapping;

public class DeliveryNoteProfile : Profile
{
    public DeliveryNoteProfile()
    {
        CreateMap<SetDeliveryNoteCommand, SetDeliveryNoteRequest>()
            .ForMember(m => m.DeliveryNotes,
                    opt => opt.MapFrom(p => p.DeliveryNotes));

        CreateMap<GetDeliveryNoteQuery, GetSpecificDeliveryNoteRequest>()
            .ForMember(m => m.DocumentNumber,
                    opt => opt.MapFrom(p => p.DocumentNumber))
            .ForMember(m => m.DocumentYear,
                    opt => opt.MapFrom(p => p.DocumentYear))
            .ForMember(m => m.AccountingBookGroup,
                    opt => opt.MapFrom(p => p.AccountingBookGroup))
            ;

        // Timestamp.FromDateTime rejects values whose Kind is not UTC, so SpecifyKind relabels the
        // value as UTC without shifting the clock. For example, a local 10:00 is sent as 10:00
        // UTC.
        CreateMap<GetDeliveryNotesQuery, GetDeliveryNoteRequest>()
            .ForMember(m => m.DateFrom,
                    opt => opt.MapFrom(p => Google.Protobuf.WellKnownTypes.Timestamp.FromDateTime(DateTime.SpecifyKind(p.DateFrom, DateTimeKind.Utc))))
            .ForMember(m => m.DateTo,
                    opt => opt.MapFrom(p => Google.Protobuf.WellKnownTypes.Timestamp.FromDateTime(DateTime.SpecifyKind(p.DateTo, DateTimeKind.Utc))))
            .ForMember(m => m.DocumentNumber,
                    opt => opt.MapFrom(p => p.DocumentNumber))
            .ForMember(m => m.IgnoreCreatedBy,
                    opt => opt.MapFrom(p => p.IgnoreCreatedBy))
        ;

        // The same query also feeds the head request with the same UTC relabelling of dates. This
        // map also sets AccountingBookGroup explicitly, which the map above leaves to name
        // matching.
        CreateMap<GetDeliveryNotesQuery, GetDeliveryNoteHeadRequest>()
            .ForMember(m => m.DateFrom,
                    opt => opt.MapFrom(p => Google.Protobuf.WellKnownTypes.Timestamp.FromDateTime(DateTime.SpecifyKind(p.DateFrom, DateTimeKind.Utc))))
            .ForMember(m => m.DateTo,
                    opt => opt.MapFrom(p => Google.Protobuf.WellKnownTypes.Timestamp.FromDateTime(DateTime.SpecifyKind(p.DateTo, DateTimeKind.Utc))))
            .ForMember(m => m.DocumentNumber,
                    opt => opt.MapFrom(p => p.DocumentNumber))
            .ForMember(m => m.AccountingBookGroup,
                    opt => opt.MapFrom(p => p.AccountingBookGroup))
            .ForMember(m => m.IgnoreCreatedBy,
                    opt => opt.MapFrom(p => p.IgnoreCreatedBy))
        ;

        // Each member is copied one to one under the same name, so these explicit mappings give
        // the same result AutoMapper's conventions would.
        CreateMap<SetDeliveryNoteEditingCommand, SetDeliveryNoteEditingRequest>()
            .ForMember(m => m.BackendId,
                    opt => opt.MapFrom(p => p.BackendId))
            .ForMember(m => m.Year,
                    opt => opt.MapFrom(p => p.Year))
            .ForMember(m => m.Force,
                    opt => opt.MapFrom(p => p.Force))
        ;

        // ReverseMap also registers DeliveryNoteDto to RegisterDeliveryNote using name matching
        // only.
        CreateMap<RegisterDeliveryNote, DeliveryNoteDto>()
            .ReverseMap();
        // The customer data stored as flat Customer-prefixed fields on the register model is
        // gathered into a single LegalPersonDto, for example CustomerPost to PostCode and
        // CustomerVAT to VatNumber. No reverse map is registered for this pair.
        CreateMap<RegisterDeliveryNote, LegalPersonDto>()
            .ForMember(m => m.Address,
                    opt => opt.MapFrom(p => p.CustomerAddress))
            .ForMember(m => m.City,
                    opt => opt.MapFrom(p => p.CustomerCity))
            .ForMember(m => m.CountryCode,
                    opt => opt.MapFrom(p => p.CustomerCountry))
            .ForMember(m => m.Id,
                    opt => opt.MapFrom(p => p.CustomerId))
            .ForMember(m => m.Name,
                    opt => opt.MapFrom(p => p.CustomerName))
            .ForMember(m => m.PostCode,
                    opt => opt.MapFrom(p => p.CustomerPost))
            .ForMember(m => m.RegistrationNumber,
                    opt => opt.MapFrom(p => p.CustomerRegistrationNumber))
            .ForMember(m => m.StreetNumber,
                    opt => opt.MapFrom(p => p.CustomerStreetNumber))
            .ForMember(m => m.VATLiability,
                    opt => opt.MapFrom(p => p.CustomerVATLiability))
            .ForMember(m => m.VatNumber,
                    opt => opt.MapFrom(p => p.CustomerVAT))
            .ForMember(m => m.IBANNumber,
                    opt => opt.MapFrom(p => p.CustomerIBANNumber))
            .ForMember(m => m.EMail,
                    opt => opt.MapFrom(p => p.CustomerEMail))
            .ForMember(m => m.PhoneNumber,
                    opt => opt.MapFrom(p => p.CustomerPhoneNumber))
            .ForMember(m => m.GSM,
                    opt => opt.MapFrom(p => p.CustomerGSM))
            .ForMember(m => m.IdentificationNumber,
                    opt => opt.MapFrom(p => p.CustomerIdentificationNumber))
        ;

        // The catalogue item's Id becomes the line's ItemCode. Other members are matched by name.
        CreateMap<ItemDto, RegisterDeliveryNoteItem>()
            .ForMember(m => m.ItemCode,
                    opt => opt.MapFrom(p => p.Id));

        // SubItems is mapped element by element, so each element type pair needs a map of its own
        // in the configuration.
        CreateMap<DeliveryNoteItemDto, RegisterDeliveryNoteItem>()
             .ForMember(m => m.SubItems,
                    opt => opt.MapFrom(p => p.SubItems));

        // This map relies only on name matching, with no renamed members.
        CreateMap<RegisterDeliveryNoteItem, DeliveryNoteItemDto>();

        // Every mapping call gets a fresh Id from GuidHelper.GetUUID, so mapping the same ItemDto
        // twice yields two lines with different Ids. ReverseMap inverts the plain member paths,
        // such as ItemCode back to Id and ItemPrice back to Price, while the generated Id
        // expression has no inverse.
        CreateMap<ItemDto, DeliveryNoteItemDto>()
            .ForMember(m => m.Id,
                    opt => opt.MapFrom(p => GuidHelper.GetUUID()))
            .ForMember(m => m.ItemCode,
                    opt => opt.MapFrom(p => p.Id))
            .ForMember(m => m.Name,
                    opt => opt.MapFrom(p => p.Name))
            .ForMember(m => m.MeasurementUnit,
                    opt => opt.MapFrom(p => p.MeasurementUnit))
            .ForMember(m => m.ItemPrice,
                    opt => opt.MapFrom(p => p.Price))
            .ReverseMap();
    }
}
