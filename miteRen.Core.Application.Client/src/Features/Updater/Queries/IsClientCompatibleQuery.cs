/*
 * Passes the client's VersionDto to IUpdaterService and returns the compatibility verdict wrapped
 * in a success Result. The handler adds no checks of its own. A null Version goes through as is,
 * and every verdict the service gives is marked as success. Service exceptions propagate.
 */
using miteRen.Common.DTOs.Version;
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Services;
using MediatR;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Features.Updater.Queries;

public class IsClientCompatibleQuery : AuthorizedRpcBase, IRequest<Result<VersionCompatibilityDto>>
{
    public VersionDto Version { get; set; }
}

public class IsClientCompatibleQueryHandler : IRequestHandler<IsClientCompatibleQuery, Result<VersionCompatibilityDto>>
{
    private readonly IUpdaterService UpdaterService;

    public IsClientCompatibleQueryHandler(IUpdaterService updaterService)
    {
        this.UpdaterService = updaterService;
    }

    public async Task<Result<VersionCompatibilityDto>> Handle(IsClientCompatibleQuery request, CancellationToken cancellationToken)
    {
        var compatibility = await UpdaterService.IsClientCompatible(request, cancellationToken);
        return await Result<VersionCompatibilityDto>.SuccessAsync(compatibility);
    }
}
