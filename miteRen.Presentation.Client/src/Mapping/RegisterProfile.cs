/*
 * AutoMapper profile that converts application queries and commands to gRPC request messages and
 * back, and turns register info responses into RegisterInfoDto.
 */
using AutoMapper;
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Features.RPC.RegisterEntries.Commands;
using miteRen.Core.Application.Client.Features.RPC.Register.Queries;
using miteRen.gRPC.Protos;

namespace miteRen.Presentation.Client.Mapping;

public class RegisterProfile : Profile
{
    public RegisterProfile()
    {
        // ReverseMap also registers the request-to-query direction, using the same member-name
        // matching.
        CreateMap<GetRegisterEntriesQuery, GetRegisterEntriesRequest>().ReverseMap();
        CreateMap<SetRegisterEntriesCommand, SetRegisterEntriesRequest>().ReverseMap();

        // Each member is mapped explicitly, and StartDate comes from a differently named field.
        CreateMap<RegisterInfoResponse, RegisterInfoDto>()
            .ForMember(m => m.RegisterCode, opt => opt.MapFrom(p => p.RegisterCode))
            .ForMember(m => m.RegisterId, opt => opt.MapFrom(p => p.RegisterId))
            .ForMember(m => m.RegisterLastNumber, opt => opt.MapFrom(p => p.RegisterLastNumber))
            .ForMember(m => m.RegisterLastYear, opt => opt.MapFrom(p => p.RegisterLastYear))
            .ForMember(m => m.StartDate, opt => opt.MapFrom(p => p.RegisterStartDate.ToDateTime().ToLocalTime()));
        
        CreateMap<GetRegisterEntryInvoicesRpcQuery, GetRegisterEntryInvociesRequest>().ReverseMap();
    }
}
