/*
 * Pulls parameters from the server and stores each one through the local IParameterService,
 * reporting overall success as a bool inside a Result. Both services come from the same DI scope.
 * The remote call comes first and returns a tuple: a status flag and the parameters to store. The
 * result is true only if that flag is true and every save attempted returned true.
 */
using miteRen.Common.Models.Grpc;
using miteRen.Common.Models;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Core.Application.Client.Features.Parameter.Commands;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Application.Client.Features.Parameter.DTOs;

namespace miteRen.Core.Application.Client.Features.RPC.Parameters.Commands;

public class RefreshParametersCommand : AuthorizedRpcBase, IRequest<Result<bool>>
    {
        public string CompanyId { get; set; } = string.Empty;
        public string ElectronicDeviceId { get; set; } = string.Empty;
        /// <summary>
        /// The name is spelled BuisnessPremiseId; renaming it would change the request contract.
        /// </summary>
        public string BuisnessPremiseId { get; set; } = string.Empty;
    }

    public class RefreshParametersCommandHandler : IRequestHandler<RefreshParametersCommand, Result<bool>>
    {
        public IServiceScopeFactory ServiceScopeFactory { get; }

        public RefreshParametersCommandHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

        public async Task<Result<bool>> Handle(RefreshParametersCommand command, CancellationToken cancellationToken)
        {
            using (var scope = ServiceScopeFactory.CreateScope())
            {
                var remoteService = scope.ServiceProvider.GetRequiredService<IRemoteParameterService>();

                // Item1 is the remote status and Item2 the parameters to store locally.
                var result = await remoteService.RefreshServerParameters(command, cancellationToken);
                var service = scope.ServiceProvider.GetRequiredService<IParameterService>();

                // Starts true, so an empty parameter list leaves the outcome equal to Item1.
                var savingParams = true;
                foreach (var parameter in result.Item2)
                {
                    // The && short-circuits: once one save returns false, the remaining parameters
                    // are not saved at all. With p1, p2, p3 where p2 fails, p3 is never written
                    // and the result is false. The fully qualified name picks the local command
                    // rather than the RPC SaveParameterCommand in this namespace, and SaveRemotely
                    // is false.
                    savingParams = savingParams && await service.SaveParameter(new miteRen.Core.Application.Client.Features.Parameter.Commands.SaveParameterCommand { Parameter = parameter, SaveRemotely = false }, cancellationToken);
                }

                // Always wrapped as success, so a failed refresh shows up as data false, not as a
                // failure Result. Exceptions are not caught.
                return await Result<bool>.SuccessAsync(result.Item1 && savingParams);
            }
        }
    }
