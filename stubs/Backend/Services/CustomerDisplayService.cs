// Stand-in for the back end's customer-display package (CustomerDisplay): it holds no package, so
// the client keeps its own display.
using Grpc.Core;
using miteRen.gRPC.Protos;

namespace Backend.Services;

public sealed class CustomerDisplayService : CustomerDisplay.CustomerDisplayBase
{
    public override Task<CustomerDisplayPackageInfoResponse> GetCustomerDisplayPackageInfo(CustomerDisplayPackageInfoRequest request, ServerCallContext context)
        => Task.FromResult(new CustomerDisplayPackageInfoResponse { Enabled = false });

    public override Task DownloadCustomerDisplayPackage(CustomerDisplayPackageRequest request, IServerStreamWriter<CustomerDisplayPackageChunk> responseStream, ServerCallContext context)
        => throw new RpcException(new Grpc.Core.Status(StatusCode.NotFound, "This back end holds no customer-display package."));
}
