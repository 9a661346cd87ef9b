/*
 * Dispatches a request to IPosDeviceConfigurationService.DeleteAllDeviceConfig inside a new DI
 * scope and wraps the returned flag in a Result<bool>. If the service throws, the handler returns
 * a failed Result with the exception message instead.
 */
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;
using MediatR;
using Microsoft.Extensions.DependencyInjection;

namespace miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Commands;
/// <summary>
/// Has no members, so every instance carries the same information. The handler passes it to the
/// service unchanged.
/// </summary>
public class DeleteAllPosDeviceConfigCommand : IRequest<Result<bool>>
{
}

public class DeleteAllPosDeviceConfigCommandHandler
  (IServiceScopeFactory serviceScopeFactory) : IRequestHandler<DeleteAllPosDeviceConfigCommand, Result<bool>>
{
  public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

  public async Task<Result<bool>> Handle(DeleteAllPosDeviceConfigCommand request, CancellationToken cancellationToken)
  {
    try
    {
      using IServiceScope scope = ServiceScopeFactory.CreateScope();
      IPosDeviceConfigurationService service = scope.ServiceProvider.GetRequiredService<IPosDeviceConfigurationService>();

      bool isOk = await service.DeleteAllDeviceConfig(request, cancellationToken);

      return await Result<bool>.SuccessAsync(isOk);
    }
    catch (Exception ex)
    {
      return await Result<bool>.FailureAsync(ex.Message);
    }
  }
}
