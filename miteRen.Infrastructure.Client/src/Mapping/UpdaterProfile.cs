/*
 * Maps the compatibility query to the gRPC request. The nested Version's year, month, day and
 * sequence have no same-named members, so each is mapped explicitly to its flat request field.
 */
using AutoMapper;
using miteRen.Core.Application.Client.Features.Updater.Queries;
using miteRen.gRPC.Protos;

namespace miteRen.Infrastructure.Client.Mapping;

public class UpdaterProfile : Profile
{
    public UpdaterProfile()
    {
        // The client's version, part by part, as the back end compares it.
        CreateMap<IsClientCompatibleQuery, VersionCompatibilityRequest>()
            .ForMember(m => m.VersionYear, opt => opt.MapFrom(p => p.Version.Year))
            .ForMember(m => m.VersionMonth, opt => opt.MapFrom(p => p.Version.Month))
            .ForMember(m => m.VersionDay, opt => opt.MapFrom(p => p.Version.Day))
            .ForMember(m => m.VersionSequence, opt => opt.MapFrom(p => p.Version.Sequence));
    }
}
