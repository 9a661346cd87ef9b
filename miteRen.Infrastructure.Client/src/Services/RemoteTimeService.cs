/*
 * Fetches the admin time from a remote gRPC service. The query is mapped with AutoMapper to a
 * GetAdminTimeRequest and sent on the client that PrepareClient returns. The protobuf timestamp in
 * the reply is converted and wrapped in a successful Result.
 */
using AutoMapper;

using MediatR;

using miteRen.Common.Interfaces;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.RPC;
using miteRen.Core.Application.Client.Features.RPC.Time.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.gRPC.Client;
using miteRen.gRPC.Protos;

using static miteRen.gRPC.Protos.TimeRpc;

namespace miteRen.Infrastructure.Client.Services;

public class RemoteTimeService : BaseRpcClient<TimeRpcClient>, IRemoteTimeService
{
    #region ** constructors..

    public RemoteTimeService(IMapper mapper, IMediator mediator, GrpcChannelProvider channelProvider, IVersionService versionService)
        : base(channelProvider, versionService)
    {
        Mapper = mapper;
        Mediator = mediator;
    }

    #endregion

    #region ** properties..

    public IMapper Mapper { get; }
    public IMediator Mediator { get; }

    #endregion

    #region ** public implementation..

    public async Task<Result<DateTime>> GetAdminTime(GetAdminTimeQuery query, CancellationToken cancellationToken = default)
    {
        var client = PrepareClient(query);
        var request = Mapper.Map<GetAdminTimeRequest>(query);
        var response = await client.GetAdminTimeAsync(request, cancellationToken: cancellationToken);

        // Protobuf Timestamp.ToDateTime gives a DateTime of UTC kind. The Result is always Success
        // here, so a failed call reaches the caller as an exception from the await.
        return Result<DateTime>.Success(response.AdminTime.ToDateTime());
    }

    #endregion
}
