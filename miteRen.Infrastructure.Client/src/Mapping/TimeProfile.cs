using AutoMapper;
using miteRen.Core.Application.Client.Features.RPC.Time.Queries;
using miteRen.gRPC.Protos;

namespace miteRen.Infrastructure.Client.Mapping;

public class TimeProfile : Profile
{
    public TimeProfile()
    {
        // The request carries nothing; the back end answers with its own time.
        CreateMap<GetAdminTimeQuery, GetAdminTimeRequest>();
    }
}
