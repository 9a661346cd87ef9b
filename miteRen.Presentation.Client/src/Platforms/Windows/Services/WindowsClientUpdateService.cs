/*
 * Runs the Windows client update flow through mediator queries. IsUpdateAvailableAsync always
 * returns success with true without any check. StartUpdateAsync first requests the public
 * installer. It falls back to the protected installer only when the public request is null, fails,
 * carries errors or reports false. Once either request succeeds, the updater service opens the
 * installer by its fixed file name.
 */
using MediatR;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Updater.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Presentation.Client.Services;

namespace miteRen.Presentation.Client.Platforms.Windows.Services
{
    /// <summary>
    /// Windows-specific implementation of IClientUpdateService
    /// </summary>
    public class WindowsClientUpdateService : IClientUpdateService
    {
        private readonly IMediator _mediator;
        private readonly IUpdaterService _updaterService;

        public WindowsClientUpdateService(IMediator mediator, IUpdaterService updaterService)
        {
            _mediator = mediator;
            _updaterService = updaterService;
        }

        /// <summary>
        /// Checks if an update is available for the Windows client
        /// </summary>
        public Task<Result<bool>> IsUpdateAvailableAsync(CancellationToken cancellationToken = default)
        {
            return Task.FromResult(Result<bool>.Success(true));
        }

        /// <summary>
        /// Starts the update process for the Windows client
        /// </summary>
        public async Task<Result> StartUpdateAsync(CancellationToken cancellationToken = default)
        {
            var publicQuery = new GetPublicInstallerQuery();
            var publicResult = await _mediator.Send(publicQuery, cancellationToken);

            // Any error entry counts as a failure even when Succeeded is true, so the fallback
            // runs in that case as well.
            if(publicResult is null || !publicResult.Succeeded || publicResult.Errors.Count > 0 || !publicResult.Data)
            {
                var protectedQuery = new GetInstallerQuery();
                var protectedResult = await _mediator.Send(protectedQuery, cancellationToken);

                // Each failure of the fallback ends the update with a failure result; when the
                // protected query reports unsuccessful, its own errors are passed through.
                if(protectedResult is null)
                {
                    return Result.Failure("Installer download failed.");
                }

                if(!protectedResult.Succeeded)
                {
                    return Result.Failure(protectedResult.Errors);
                }

                if(!protectedResult.Data)
                {
                    return Result.Failure("Installer download failed.");
                }
            }

            // Reached only after one of the two queries has reported success.
            _updaterService.OpenInstaller("miteRen.exe");
            return Result.Success();
        }
    }
}
