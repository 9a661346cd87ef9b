using AutoMapper;
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Features.RPC.BusinessDirectory.Queries;
using miteRen.gRPC.Protos;


namespace miteRen.Presentation.Client.Mapping
{
    /// <summary>
    /// Represents a mapping profile for business directory queries and data transfer objects, enabling conversion
    /// between domain models and gRPC requests/responses.
    /// </summary>
    /// <remarks>This profile defines how business directory query objects and related data are transformed to
    /// and from their corresponding gRPC protocol buffer representations. Use this class to configure AutoMapper for
    /// scenarios where business directory information must be serialized for gRPC communication or deserialized into
    /// application objects. All mappings are set up automatically when the profile is instantiated.</remarks>
    public class BusinessDirectoryProfile : Profile
    {
        /// <summary>
        /// Initializes a new instance of the BusinessDirectoryProfile class and configures AutoMapper mappings for
        /// business directory query objects and their corresponding protocol buffer (protobuf) counterparts.
        /// </summary>
        /// <remarks>This constructor sets up mappings between application query types and protobuf request
        /// types, as well as their respective response types. These mappings enable seamless conversion between
        /// application-layer objects and gRPC protocol messages, which is useful for business directory operations
        /// involving tax, registration number, and name queries. All mappings are established automatically upon
        /// instantiation; no further configuration is required.</remarks>
        public BusinessDirectoryProfile()
        {
            // Request 
            CreateMap<GetBusinessDirectoryTaxQuery, TaxRequest>();
            // Registration number lookups copy members by matching names, like the tax lookup
            // above.
            CreateMap<GetBusinessDirectoryRegistrationNumberQuery, RegistrationNumberRequest>();
            // Name is mapped explicitly; the query and the request both call it Name.
            CreateMap<GetBusinessDirectoryNameQuery, NameRequest>().ForMember(m => m.Name, opt => opt.MapFrom(p => p.Name));

            // Response
            CreateMap<BusinessDirectoryItem, BusinessDirectoryDto>()
                .ForMember(m => m.Taxpayer, opt => opt.MapFrom(p => string.IsNullOrEmpty(p.Taxpayer) ? string.Empty : p.Taxpayer))
                .ForMember(m => m.DateBlockFirst, opt => opt.MapFrom(p => p.DateBlockFirst.ToDateTime()))
                .ForMember(m => m.DateBlockAll, opt => opt.MapFrom(p => p.DateBlockAll.ToDateTime()))
                .ForMember(m => m.DateBlockLast, opt => opt.MapFrom(p => p.DateBlockLast.ToDateTime()))
                .ForMember(m => m.DateBlockLastAll, opt => opt.MapFrom(p => p.DateBlockLastAll.ToDateTime()))
                .ForMember(m => m.DateClosed, opt => opt.MapFrom(p => p.DateClosed.ToDateTime()));

            // Nested accounts and contacts in a directory item need their own maps so that
            // collections of them can be converted element by element.
            CreateMap<TransactionAccount, LegalPersonTransactionAccount>();
            CreateMap<miteRen.gRPC.Protos.Contact, LegalPersonContact>();
        }
    }
}
