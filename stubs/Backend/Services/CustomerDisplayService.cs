// Stand-in for the back end's customer-display package (CustomerDisplay): the package is the newest
// DATA_FOLDER/customer-display/<revision>.zip (manifest.json and the files it names); without one the
// display is not enabled and the client keeps its own display.
using System.Security.Cryptography;
using Google.Protobuf;
using Grpc.Core;
using miteRen.gRPC.Protos;

namespace Backend.Services;

public sealed class CustomerDisplayService(Store store) : CustomerDisplay.CustomerDisplayBase
{
    private string Folder => Path.Combine(store.DataDirectory, "customer-display");

    private string Package(long revision) => Path.Combine(Folder, $"{revision}.zip");

    /// <summary>The highest revision that has a package in the folder; 0 when there is none.</summary>
    private long Latest() => Directory.Exists(Folder)
        ? Directory.GetFiles(Folder, "*.zip").Select(f => long.TryParse(Path.GetFileNameWithoutExtension(f), out var r) ? r : 0).DefaultIfEmpty(0).Max()
        : 0;

    public override async Task<CustomerDisplayPackageInfoResponse> GetCustomerDisplayPackageInfo(CustomerDisplayPackageInfoRequest request, ServerCallContext context)
    {
        var revision = Latest();
        if (revision <= 0)
            return new CustomerDisplayPackageInfoResponse { Enabled = false };
        var package = await File.ReadAllBytesAsync(Package(revision), context.CancellationToken);
        return new CustomerDisplayPackageInfoResponse
        {
            Enabled = true,
            Revision = revision,
            Length = package.Length,
            Sha256 = Convert.ToHexStringLower(SHA256.HashData(package)),
        };
    }

    /// <summary>Streams the asked revision's package in the asked chunk size (at most 1 MiB), then an empty chunk marked Eof.</summary>
    public override async Task DownloadCustomerDisplayPackage(CustomerDisplayPackageRequest request, IServerStreamWriter<CustomerDisplayPackageChunk> responseStream, ServerCallContext context)
    {
        var path = Package(request.Revision);
        if (request.Revision <= 0 || !File.Exists(path))
            throw new RpcException(new Grpc.Core.Status(StatusCode.NotFound, $"This back end holds no customer-display package {request.Revision}."));
        await using var file = File.OpenRead(path);
        var buffer = new byte[request.ChunkSize is > 0 and <= 1 << 20 ? request.ChunkSize : 64 * 1024];
        int read;
        while ((read = await file.ReadAsync(buffer, context.CancellationToken)) > 0)
            await responseStream.WriteAsync(new CustomerDisplayPackageChunk { Data = ByteString.CopyFrom(buffer, 0, read) });
        await responseStream.WriteAsync(new CustomerDisplayPackageChunk { Eof = true });
    }
}
