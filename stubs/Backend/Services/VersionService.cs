// Stand-in for the back end's update service (VersionRpc): takes every client version as its own,
// so there is no update and no installer.
using Grpc.Core;
using miteRen.gRPC.Protos;

namespace Backend.Services;

public sealed class VersionService : VersionRpc.VersionRpcBase
{
    public override Task<VersionCompatibilityResponse> IsVersionCompatible(VersionCompatibilityRequest request, ServerCallContext context)
        => Task.FromResult(new VersionCompatibilityResponse
        {
            Compatible = true,
            UpdateExists = false,
            Year = request.VersionYear,
            Month = request.VersionMonth,
            Day = request.VersionDay,
            Sequence = request.VersionSequence,
        });

    public override Task GetInstaller(InstallerRequest request, IServerStreamWriter<InstallerResponse> responseStream, ServerCallContext context)
        => throw new RpcException(new Grpc.Core.Status(StatusCode.NotFound, "This back end holds no installer."));
}
