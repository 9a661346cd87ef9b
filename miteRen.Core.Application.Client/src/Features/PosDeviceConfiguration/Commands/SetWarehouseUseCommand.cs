/*
 * Calls IPosDeviceConfigurationService.SetWarehouseUseConfig with a command that adds no fields
 * beyond those it inherits from AuthorizedRpcBase. The service is resolved in a fresh DI scope per
 * request. Its boolean reply is wrapped as a successful Result, and exceptions become failed
 * Results carrying the message.
 */
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Services;
using MediatR;
using Microsoft.Extensions.DependencyInjection;

namespace miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Commands
{
  public class SetWarehouseUseCommand : AuthorizedRpcBase, IRequest<Result<bool>>
  {
  }

  public class SetWarehouseUseCommandHandler
    (IServiceScopeFactory serviceScopeFactory) : IRequestHandler<SetWarehouseUseCommand, Result<bool>>
  {
    public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

    public async Task<Result<bool>> Handle(SetWarehouseUseCommand request, CancellationToken cancellationToken)
    {
      try
      {
        using IServiceScope scope = ServiceScopeFactory.CreateScope();
        IPosDeviceConfigurationService service = scope.ServiceProvider.GetRequiredService<IPosDeviceConfigurationService>();

        // The flag comes back exactly as the service returned it. The handler does not reinterpret
        // it before wrapping it in the Result.
        bool use = await service.SetWarehouseUseConfig(request, cancellationToken);

        return await Result<bool>.SuccessAsync(use);
      }
      catch (Exception ex)
      {
        return await Result<bool>.FailureAsync(ex.Message);
      }
    }
  }
}
