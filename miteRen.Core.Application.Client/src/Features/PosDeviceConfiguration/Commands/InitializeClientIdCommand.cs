/*
 * Passes a client identifier to IPosDeviceConfigurationService.InitializeClientId inside a new DI
 * scope. The string the service returns is wrapped in a Result<string>, and any exception is
 * turned into a failed Result with its message.
 */
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;
using MediatR;
using Microsoft.Extensions.DependencyInjection;

namespace miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Commands;

public class InitializeClientIdCommand : IRequest<Result<string>>
{
  /// <summary>
  /// A new GUID is generated each time a command is constructed. The "N" format writes it as 32 hex
  /// digits with no hyphens.
  /// </summary>
  public string ClientId { get; set; } = Guid.NewGuid().ToString("N");
  public bool CheckExisting { get; set; } = true;
}

public class InitializeClientIdCommandHandler
  (IServiceScopeFactory serviceScopeFactory) : IRequestHandler<InitializeClientIdCommand, Result<string>>
{
  public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

  public async Task<Result<string>> Handle(InitializeClientIdCommand request, CancellationToken cancellationToken)
  {
    try
    {
      using IServiceScope scope = ServiceScopeFactory.CreateScope();
      IPosDeviceConfigurationService service = scope.ServiceProvider.GetRequiredService<IPosDeviceConfigurationService>();

      // The handler returns the service's answer, not request.ClientId. Callers should read the id
      // from the Result.
      string id = await service.InitializeClientId(request, cancellationToken);

      return await Result<string>.SuccessAsync(id);

    }
    catch (Exception ex)
    {
      return await Result<string>.FailureAsync(ex.Message);
    }
  }
}
