/*
 * Converts legal person data between several shapes with AutoMapper: search rows, info and plain
 * DTOs, domain entities, business register records, gRPC request messages built from queries, and
 * server items. The constructor registers every map, and callers then convert through a mapper
 * built from this profile. Register records are the most involved. Their Taxpayer text becomes a
 * VATLiability value, their Name falls back from ShortName to FullName, and their phone, GSM and
 * e-mail are picked from a typed contact list after the member-level mapping has run.
 */
using System;
using System.Linq;
using AutoMapper;

using miteRen.Common.DTOs;
using miteRen.Common.Enumerations;
using miteRen.Core.Application.Client.Features.LegalPersons.Queries;
using miteRen.Core.Application.Client.Features.RPC.LegalPerson.Queries;
using miteRen.gRPC.Protos;

namespace miteRen.Infrastructure.Client.Mapping
{
    /// <summary>
    /// Holds nothing but map registrations, so it has no state beyond the configuration AutoMapper
    /// builds from it.
    /// </summary>
    public class LegalPersonsProfile : Profile
    {
        /// <summary>
        /// Each register map parses Taxpayer only when it is all digits. For example, "1" becomes
        /// (VATLiability)1, while "x1", "-1", null or whitespace give NoData. Each contact is the
        /// first entry of the given Type, and a null list or no match yields an empty string rather
        /// than null.
        /// </summary>
        public LegalPersonsProfile()
        {
            // Every listed member has the same name on both sides, so this behaves like plain name
            // matching. Info members not listed are still filled by convention when the search row
            // has a member of that name.
            CreateMap<LegalPersonSearchDto, LegalPersonInfoDto>()
            .ForMember(f => f.Id, opt => opt.MapFrom(p => p.Id))
            .ForMember(f => f.Address, opt => opt.MapFrom(p => p.Address))
            .ForMember(f => f.Advances, opt => opt.MapFrom(p => p.Advances))
            .ForMember(f => f.City, opt => opt.MapFrom(p => p.City))
            .ForMember(f => f.CountryCode, opt => opt.MapFrom(p => p.CountryCode))
            .ForMember(f => f.Discount, opt => opt.MapFrom(p => p.Discount))
            .ForMember(f => f.EMail, opt => opt.MapFrom(p => p.EMail))
            .ForMember(f => f.GroupDiscount, opt => opt.MapFrom(p => p.GroupDiscount))
            .ForMember(f => f.GSM, opt => opt.MapFrom(p => p.GSM))
            .ForMember(f => f.HasOpenAdvances, opt => opt.MapFrom(p => p.HasOpenAdvances))
            .ForMember(f => f.IBANNumber, opt => opt.MapFrom(p => p.IBANNumber))
            .ForMember(f => f.IdentificationNumber, opt => opt.MapFrom(p => p.IdentificationNumber))
            .ForMember(f => f.Name, opt => opt.MapFrom(p => p.Name))
            .ForMember(f => f.PhoneNumber, opt => opt.MapFrom(p => p.PhoneNumber))
            .ForMember(f => f.PostCode, opt => opt.MapFrom(p => p.PostCode))
            .ForMember(f => f.RegistrationNumber, opt => opt.MapFrom(p => p.RegistrationNumber))
            .ForMember(f => f.ResponseType, opt => opt.MapFrom(p => p.ResponseType))
            .ForMember(f => f.StreetNumber, opt => opt.MapFrom(p => p.StreetNumber))
            .ForMember(f => f.VATLiability, opt => opt.MapFrom(p => p.VATLiability))
            .ForMember(f => f.VatNumber, opt => opt.MapFrom(p => p.VatNumber));

            // ReverseMap lets these pairs convert in both directions by matching member names. A
            // renamed property silently stops being copied.
            CreateMap<LegalPersonSearchDto, LegalPersonDto>().ReverseMap();
            // Search row and domain entity convert both ways by name alone. Members present on
            // only one side get no value from this map.
            CreateMap<LegalPersonSearchDto, Core.Domain.Client.Entities.LegalPerson>().ReverseMap();
            // The DTO and entity pair also converts both ways. Together with the two maps above,
            // any of the three shapes can reach the others directly.
            CreateMap<LegalPersonDto, Core.Domain.Client.Entities.LegalPerson>().ReverseMap();

            // Turns a business register result into a search row. Id and VatNumber both come from
            // TaxNumber, so a register row is keyed by its tax number rather than a local id.
            CreateMap<BusinessDirectoryDto, LegalPersonSearchDto>()
            .ForMember(m => m.Id, opt => opt.MapFrom(p => p.TaxNumber))
            .ForMember(dest => dest.CountryCode, opt => opt.Condition(src => src.CountryCode != "0" && !string.IsNullOrEmpty(src.CountryCode)))
            .ForMember(dest => dest.CountryCode, opt => opt.MapFrom(src => src.CountryCode))
            .ForMember(m => m.PostCode, opt => opt.MapFrom(p => p.PostalCode))
            .ForMember(m => m.VatNumber, opt => opt.MapFrom(p => p.TaxNumber))
            .ForMember(m => m.VATLiability, opt => opt.MapFrom(p => (string.IsNullOrWhiteSpace(p.Taxpayer) || !p.Taxpayer.All(char.IsDigit)) ? VATLiability.NoData : (VATLiability)Convert.ToInt32(p.Taxpayer)))
            .ForMember(m => m.Name, opt => opt.MapFrom(p => string.IsNullOrEmpty(p.ShortName) ? p.FullName : p.ShortName))
            .ForMember(m => m.IdentificationNumber, opt => opt.MapFrom(p => p.ID))
            .ForMember(m => m.RegistrationNumber, opt => opt.MapFrom(p => p.CompanyRegistrationNumber))
            .ForMember(m => m.ResponseType, opt => opt.MapFrom(p => LegalPersonResponse.BackendDB))
            .AfterMap((src, dest) => dest.PhoneNumber = src.ContactList?.Where(w => w.Type == 1).Select(s => s.Contact).FirstOrDefault() ?? "")
            .AfterMap((src, dest) => dest.GSM = src.ContactList?.Where(w => w.Type == 6).Select(s => s.Contact).FirstOrDefault() ?? "")
            .AfterMap((src, dest) => dest.EMail = src.ContactList?.Where(w => w.Type == 4).Select(s => s.Contact).FirstOrDefault() ?? "");

            // Same rules as the map above except Id, which is left to AutoMapper's name matching.
            // A change to the register rules has to be made in both maps.
            CreateMap<BusinessDirectoryDto, LegalPersonInfoDto>()
            .ForMember(dest => dest.CountryCode, opt => opt.Condition(src => src.CountryCode != "0" && !string.IsNullOrEmpty(src.CountryCode)))
            .ForMember(dest => dest.CountryCode, opt => opt.MapFrom(src => src.CountryCode))
            .ForMember(m => m.PostCode, opt => opt.MapFrom(p => p.PostalCode))
            .ForMember(m => m.VatNumber, opt => opt.MapFrom(p => p.TaxNumber))
            .ForMember(m => m.VATLiability, opt => opt.MapFrom(p => (string.IsNullOrWhiteSpace(p.Taxpayer) || !p.Taxpayer.All(char.IsDigit)) ? VATLiability.NoData : (VATLiability)Convert.ToInt32(p.Taxpayer)))
            .ForMember(m => m.Name, opt => opt.MapFrom(p => string.IsNullOrEmpty(p.ShortName) ? p.FullName : p.ShortName))
            .ForMember(m => m.IdentificationNumber, opt => opt.MapFrom(p => p.ID))
            .ForMember(m => m.RegistrationNumber, opt => opt.MapFrom(p => p.CompanyRegistrationNumber))
            .ForMember(m => m.ResponseType, opt => opt.MapFrom(p => LegalPersonResponse.BackendDB))
            .AfterMap((src, dest) => dest.PhoneNumber = src.ContactList?.Where(w => w.Type == 1).Select(s => s.Contact).FirstOrDefault() ?? "")
            .AfterMap((src, dest) => dest.GSM = src.ContactList?.Where(w => w.Type == 6).Select(s => s.Contact).FirstOrDefault() ?? "")
            .AfterMap((src, dest) => dest.EMail = src.ContactList?.Where(w => w.Type == 4).Select(s => s.Contact).FirstOrDefault() ?? "");

            // This is the reverse direction, to a register record. Name fills both ShortName and
            // FullName, so a round trip loses any difference between the two. The address becomes
            // "Address StreetNumber", e.g. "Main St" and "12" give "Main St 12". With an empty
            // StreetNumber the address ends in a space.
            CreateMap<LegalPersonSearchDto, BusinessDirectoryDto>()
            .ForMember(m => m.ID, opt => opt.MapFrom(p => p.IdentificationNumber))
            .ForMember(m => m.ShortName, opt => opt.MapFrom(p => p.Name))
            .ForMember(m => m.FullName, opt => opt.MapFrom(p => p.Name))
            .ForMember(m => m.Address, opt => opt.MapFrom(p => string.Format("{0} {1}", p.Address, p.StreetNumber)))
            .ForMember(m => m.TaxNumber, opt => opt.MapFrom(p => p.VatNumber))
            .ForMember(m => m.CompanyRegistrationNumber, opt => opt.MapFrom(p => p.RegistrationNumber))
            .ForMember(m => m.Taxpayer, opt => opt.MapFrom(p => ((int)p.VATLiability).ToString()))
            .ForMember(m => m.PostalCode, opt => opt.MapFrom(p => p.PostCode))
            .ForMember(m => m.CountryCode, opt => opt.MapFrom(p => p.CountryCode));

            // Transaction account members are copied by name only. Anything on the search row
            // without a same-named counterpart is not carried over.
            CreateMap<LegalPersonSearchDto, LegalPersonTransactionAccount>().ReverseMap();
            // Contact records map by name as well. This is separate from the register path, which
            // picks contacts by Type instead.
            CreateMap<LegalPersonSearchDto, LegalPersonContact>().ReverseMap();



            // The VAT query is copied into the gRPC VAT request by member name. The backend VAT
            // query below targets the same request type.
            CreateMap<GetLegalPersonByVATQuery, LegalPersonsVATRequest>();

            // Id, VAT and AllowRetailAdvances are named explicitly, and any other request members
            // rely on name matching.
            CreateMap<GetLegalPersonAdvancesBackendQuery, LegalPersonAdvanceRequest>()
            .ForMember(m => m.Id, opt => opt.MapFrom(p => p.Id))
            .ForMember(m => m.VAT, opt => opt.MapFrom(p => p.VAT))
            .ForMember(m => m.AllowRetailAdvances, opt => opt.MapFrom(p => p.AllowRetailAdvances));

            // The name query becomes the gRPC name request, shared with the backend name query
            // below.
            CreateMap<GetLegalPersonByNameQuery, LegalPersonsNameRequest>();

            // Uses the same request type as the non-backend VAT query, so both query shapes
            // produce identical requests when their names line up.
            CreateMap<GetLegalPersonByVATBackendQuery, LegalPersonsVATRequest>();

            // Converts the backend name query into the same name request as the plain name query.
            CreateMap<GetLegalPersonByNameBackendQuery, LegalPersonsNameRequest>();

            // Converts the backend lookup query into an id request by member name.
            CreateMap<GetBackendLegalPersonQuery, LegalPersonIdRequest>();


            // Here VATLiability is a bool on the server item and is turned into YesVAT or NoVAT,
            // so no other enum value can come from this path.
            CreateMap<LegalPersonsItem, LegalPersonSearchDto>()
             .ForMember(m => m.VATLiability, opt => opt.MapFrom(p => p.VATLiability ? VATLiability.Yes : VATLiability.No));

            // This path only goes from DTO to search row. Members absent from the DTO stay at
            // their defaults on the row.
            CreateMap<LegalPersonDto, LegalPersonSearchDto>();

            // The entity-to-DTO map is one-way, so a DTO cannot be mapped back to the domain type
            // through this profile.
            CreateMap<Core.Domain.Client.Entities.LegalPersonType, LegalPersonTypeDto>();
        }
    }
}
