/*
 * Sends one Parameter entity to the server through IRemoteParameterService and returns the
 * service's bool status. The handler resolves the service from a new DI scope for each call and
 * catches no exceptions, so remote errors propagate to the caller.
 */
using miteRen.Common.Models.Grpc;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Entities;

namespace miteRen.Core.Application.Client.Features.RPC.Parameters.Commands;

public class SaveParameterCommand : AuthorizedRpcBase, IRequest<bool>
    {
        /// <summary>
        /// Fully qualified so the bare name Parameter is not resolved to the Features.Parameter
        /// namespace, which sits among the enclosing namespaces. It has no initializer, so it is
        /// null unless the caller sets it.
        /// </summary>
        public miteRen.Core.Domain.Client.Entities.Parameter Parameter { get; set; }
    }

    public class SaveParameterCommandHandler : IRequestHandler<SaveParameterCommand, bool>
    {
        public SaveParameterCommandHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

        public IServiceScopeFactory ServiceScopeFactory { get; }

        public async Task<bool> Handle(SaveParameterCommand command, CancellationToken cancellationToken)
        {
            using (var scope = ServiceScopeFactory.CreateScope())
            {
                var service = scope.ServiceProvider.GetRequiredService<IRemoteParameterService>();

                // The status is awaited inside the using block so the scoped service stays valid
                // for the whole call.
                var status = await service.SaveParameter(command, cancellationToken);
                                return await Task.FromResult(status);
             }
         }
    }
