/*
 * Wraps a PosDeviceConfigurationItemDto in a MediatR command and hands it to
 * IPosDeviceConfigurationService.AddPosDeviceConfig inside a per-request DI scope. The boolean the
 * service returns becomes a successful Result. Any exception becomes a failed Result that carries
 * only the message.
 */
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.DTOs;
using miteRen.Core.Application.Client.Services;
using MediatR;
using Microsoft.Extensions.DependencyInjection;

namespace miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Commands;

public class AddPosDeviceConfigCommand : IRequest<Result<bool>>
{
  /// <summary>
  /// Starts as null, and the handler forwards the command without checking it. What happens with a
  /// null item therefore depends on the service.
  /// </summary>
  public PosDeviceConfigurationItemDto ItemToAdd { get; set; } = null;
}

public class AddPosDeviceConfigCommandHandler
  (IServiceScopeFactory serviceScopeFactory) : IRequestHandler<AddPosDeviceConfigCommand, Result<bool>>
{
  public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

  public async Task<Result<bool>> Handle(AddPosDeviceConfigCommand request, CancellationToken cancellationToken)
  {
    try
    {
      using IServiceScope scope = ServiceScopeFactory.CreateScope();
      IPosDeviceConfigurationService service = scope.ServiceProvider.GetRequiredService<IPosDeviceConfigurationService>();

      bool isOk = await service.AddPosDeviceConfig(request, cancellationToken);

      return await Result<bool>.SuccessAsync(isOk);
    }
    catch (Exception ex)
    {
      return await Result<bool>.FailureAsync(ex.Message);
    }
  }
}
