/*
 * Calls DownloadPublicInstallerAsync and wraps its boolean outcome in a success Result, even when
 * the outcome is false. The query does not derive from AuthorizedRpcBase. Service exceptions are
 * not caught.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Services;
using MediatR;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Features.Updater.Queries;

public class GetPublicInstallerQuery : IRequest<Result<bool>>
{
}

public class GetPublicInstallerQueryHandler : IRequestHandler<GetPublicInstallerQuery, Result<bool>>
{
    private readonly IUpdaterService UpdaterService;

    public GetPublicInstallerQueryHandler(IUpdaterService updaterService)
    {
        this.UpdaterService = updaterService;
    }

    public async Task<Result<bool>> Handle(GetPublicInstallerQuery request, CancellationToken cancellationToken)
    {
        var success = await UpdaterService.DownloadPublicInstallerAsync(request, cancellationToken);
        return await Result<bool>.SuccessAsync(success);
    }
}
