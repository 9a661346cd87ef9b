/*
 * Sends a view-level ParameterDto together with a gRPC Mode to the server through
 * IRemoteParameterService and returns the service's bool status. The handler takes the service
 * from a new DI scope, awaits the call inside that scope and lets any exception propagate to the
 * mediator's caller.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.Models.Grpc;
using miteRen.gRPC.Protos;
using miteRen.Core.Application.Client.Features.Parameter.DTOs;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.RPC.Parameters.Commands;

public class SaveViewParameterCommand : AuthorizedRpcBase, IRequest<bool>
    {
        /// <summary>
        /// Not initialized, so callers must assign it before sending.
        /// </summary>
        public ParameterDto Parameter { get; set; }
        /// <summary>
        /// Uses the Mode enum from the gRPC protos and defaults to Create when the caller does not
        /// choose.
        /// </summary>
        public Mode Mode { get; set; } = Mode.Create;
    }

    public class SaveViewParameterCommandHandler : IRequestHandler<SaveViewParameterCommand, bool>
    {
        public SaveViewParameterCommandHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

        public IServiceScopeFactory ServiceScopeFactory { get; }

        public async Task<bool> Handle(SaveViewParameterCommand command, CancellationToken cancellationToken)
        {
            using (var scope = ServiceScopeFactory.CreateScope())
            {
                var service = scope.ServiceProvider.GetRequiredService<IRemoteParameterService>();

                // Both fields of the command travel to the service together.
                var status = await service.SaveViewParameter(command, cancellationToken);
                return await Task.FromResult(status);
            }
        }
    }
