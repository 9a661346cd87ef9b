// Stand-in for the back end's update service (VersionRpc): the latest client is the installer kept in
// the data folder's installer/ (miteRen.exe, with its version as "year month day sequence" in
// installer/version). A client is compatible when it is not older than the seed's MinimumClientVersion;
// an update exists when that installer is newer than the caller. Without an installer the caller's
// version counts as the latest.
using Grpc.Core;
using Google.Protobuf;
using miteRen.gRPC.Protos;

namespace Backend.Services;

public sealed class VersionService(Store store) : VersionRpc.VersionRpcBase
{
    private string Installer => Path.Combine(store.DataDirectory, "installer", "miteRen.exe");

    public override Task<VersionCompatibilityResponse> IsVersionCompatible(VersionCompatibilityRequest request, ServerCallContext context)
    {
        int[] client = [request.VersionYear, request.VersionMonth, request.VersionDay, request.VersionSequence];
        var versionFile = Path.Combine(store.DataDirectory, "installer", "version");
        var latest = File.Exists(Installer) && File.Exists(versionFile)
            ? File.ReadAllText(versionFile).Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray()
            : client;
        var newer = latest.Zip(client).Select(p => p.First.CompareTo(p.Second)).FirstOrDefault(c => c != 0) > 0;
        return Task.FromResult(new VersionCompatibilityResponse
        {
            Compatible = store.Seed.Compatible(string.Join('.', client)),
            UpdateExists = newer,
            Year = latest[0],
            Month = latest[1],
            Day = latest[2],
            Sequence = latest[3],
        });
    }

    /// <summary>Streams the installer in 64 KiB chunks, then an empty chunk marked Eof.</summary>
    public override async Task GetInstaller(InstallerRequest request, IServerStreamWriter<InstallerResponse> responseStream, ServerCallContext context)
    {
        if (!File.Exists(Installer))
            throw new RpcException(new Grpc.Core.Status(StatusCode.NotFound, "This back end holds no installer."));
        await using var file = File.OpenRead(Installer);
        var buffer = new byte[64 * 1024];
        int read;
        while ((read = await file.ReadAsync(buffer, context.CancellationToken)) > 0)
            await responseStream.WriteAsync(new InstallerResponse { Data = new FileChunk { Buffer = ByteString.CopyFrom(buffer, 0, read), Size = read } });
        await responseStream.WriteAsync(new InstallerResponse { Data = new FileChunk(), Eof = true });
    }
}
