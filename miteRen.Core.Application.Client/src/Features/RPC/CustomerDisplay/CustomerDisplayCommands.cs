/*
 * Two RPC handlers deal with the customer display package: one fetches package info and the other
 * downloads the package into a new file. The download handler creates the destination directory
 * and opens the file exclusively with CreateNew, so an existing file makes it fail. It then
 * streams the remote package into the file and, on error, deletes only a file it created itself.
 * Both handlers turn exceptions into failed Results.
 */
using MediatR;
using miteRen.Common.DTOs.CustomerDisplay;
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;

namespace miteRen.Core.Application.Client.Features.RPC.CustomerDisplay;

public sealed class DownloadCustomerDisplayPackageCommand : AuthorizedRpcBase, IRequest<Result>
{
    public string DestinationPath { get; init; } = string.Empty;
    public long Revision { get; init; }
    /// <summary>
    /// The default chunk size is 256 KiB (256 * 1024 = 262144 bytes).
    /// </summary>
    public int ChunkSize { get; init; } = 256 * 1024;
}

public sealed class DownloadCustomerDisplayPackageCommandHandler(
    ICustomerDisplayRemoteService remoteService) : IRequestHandler<DownloadCustomerDisplayPackageCommand, Result>
{
    private readonly ICustomerDisplayRemoteService _remoteService = remoteService;

    public async Task<Result> Handle(DownloadCustomerDisplayPackageCommand request, CancellationToken cancellationToken)
    {
        var fileCreated = false;
        try
        {
            var destinationDirectory = Path.GetDirectoryName(request.DestinationPath);
            // A bare file name has no directory part and is rejected before touching the disk; for
            // example, "package.zip" gives an empty directory. A root path is rejected the same
            // way, since it yields null.
            if (string.IsNullOrWhiteSpace(destinationDirectory))
                return Result.Failure("Customer display package destination is invalid.");

            Directory.CreateDirectory(destinationDirectory);
            await using var destination = new FileStream(
                request.DestinationPath,
                FileMode.CreateNew,
                FileAccess.Write,
                FileShare.None,
                256 * 1024,
                FileOptions.Asynchronous | FileOptions.SequentialScan);
            // This flag is set only after the FileStream has opened. A pre-existing file that made
            // CreateNew throw is therefore left untouched by the catch.
            fileCreated = true;

            await _remoteService.DownloadPackageAsync(request, destination, cancellationToken);
            return Result.Success();
        }
        catch (Exception ex)
        {
            // The await using has already disposed the stream by the time the catch runs, so the
            // handle is closed before Delete. An IOException from deleting is ignored so that the
            // original error is the one reported.
            try
            {
                if (fileCreated)
                    File.Delete(request.DestinationPath);
            }
            catch (IOException)
            {
            }

            return Result.Failure(ex);
        }
    }
}

public sealed class GetCustomerDisplayPackageInfoQuery : AuthorizedRpcBase, IRequest<Result<CustomerDisplayPackageInfoDto>>
{
}

public sealed class GetCustomerDisplayPackageInfoQueryHandler(
    ICustomerDisplayRemoteService remoteService) : IRequestHandler<GetCustomerDisplayPackageInfoQuery, Result<CustomerDisplayPackageInfoDto>>
{
    private readonly ICustomerDisplayRemoteService _remoteService = remoteService;

    public async Task<Result<CustomerDisplayPackageInfoDto>> Handle(
        GetCustomerDisplayPackageInfoQuery request,
        CancellationToken cancellationToken)
    {
        try
        {
            var data = await _remoteService.GetPackageInfoAsync(request, cancellationToken);
            return Result<CustomerDisplayPackageInfoDto>.Success(data);
        }
        catch (Exception ex)
        {
            return Result<CustomerDisplayPackageInfoDto>.Failure(ex);
        }
    }
}
