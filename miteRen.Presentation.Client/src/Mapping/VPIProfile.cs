/*
 * Registers AutoMapper conversions for the VPI gRPC calls: query objects become outgoing request
 * messages, and incoming protobuf items, accounts and contacts become shared DTOs.
 */
using AutoMapper;
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Features.RPC.Vpi.Queries;
using miteRen.gRPC.Protos;

namespace miteRen.Presentation.Client.Mapping;

internal class VPIProfile : Profile
{
    public VPIProfile()
    {
        CreateMap<GetVPITaxQuery, VPITaxRequest>();

        CreateMap<GetVPIRegistrationNumberQuery, VPIRegistrationNumberRequest>();

        // A null or empty Taxpayer maps to string.Empty, and each block or closing date is
        // converted explicitly with ToDateTime().
        CreateMap<VpiItem, VPIDto>()
            .ForMember(m => m.Taxpayer, opt => opt.MapFrom(p => !string.IsNullOrEmpty(p.Taxpayer) ? p.Taxpayer : string.Empty))
            .ForMember(m => m.DateBlockFirst, opt => opt.MapFrom(p => p.DateBlockFirst.ToDateTime()))
            .ForMember(m => m.DateBlockAll, opt => opt.MapFrom(p => p.DateBlockAll.ToDateTime()))
            .ForMember(m => m.DateBlockLast, opt => opt.MapFrom(p => p.DateBlockLast.ToDateTime()))
            .ForMember(m => m.DateBlockLastAll, opt => opt.MapFrom(p => p.DateBlockLastAll.ToDateTime()))
            .ForMember(m => m.DateClosed, opt => opt.MapFrom(p => p.DateClosed.ToDateTime()));

        // Both namespaces declare these type names, so each side is qualified to pick the protobuf
        // source and the DTO destination.
        CreateMap<gRPC.Protos.VPITransactionAccount, Common.DTOs.VPITransactionAccount>();

        CreateMap<gRPC.Protos.VPIContact, Common.DTOs.VPIContact>();

        CreateMap<GetVPINameQuery, VPINameRequest>()
            .ForMember(m => m.Name, opt => opt.MapFrom(p => p.Name));
    }
}
