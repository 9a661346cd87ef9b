// Stand-in for the back end's clock (TimeRpc): answers with its own current time.
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using miteRen.gRPC.Protos;

namespace Backend.Services;

public sealed class TimeService : TimeRpc.TimeRpcBase
{
    public override Task<GetAdminTimeResponse> GetAdminTime(GetAdminTimeRequest request, ServerCallContext context)
        => Task.FromResult(new GetAdminTimeResponse { AdminTime = Timestamp.FromDateTime(DateTime.UtcNow) });
}
