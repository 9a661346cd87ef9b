/*
 * An authorized query that has IUpdaterService download the latest version. The boolean outcome is
 * wrapped in a success Result, so a false outcome still reports success. Exceptions are not caught
 * here and reach the caller.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Services;
using MediatR;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Features.Updater.Queries;

public class GetInstallerQuery : AuthorizedRpcBase, IRequest<Result<bool>>
{
}

public class GetInstallerQueryHandler : IRequestHandler<GetInstallerQuery, Result<bool>>
{
    private readonly IUpdaterService UpdaterService;

    public GetInstallerQueryHandler(IUpdaterService updaterService)
    {
        this.UpdaterService = updaterService;
    }

    public async Task<Result<bool>> Handle(GetInstallerQuery request, CancellationToken cancellationToken)
    {
        var success = await UpdaterService.DownloadLastVersion(request, cancellationToken);
        return await Result<bool>.SuccessAsync(success);
    }
}
