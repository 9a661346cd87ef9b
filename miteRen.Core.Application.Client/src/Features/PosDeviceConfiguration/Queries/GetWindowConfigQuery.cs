/*
 * Returns the window configuration directly rather than wrapped in a Result. The handler gets it
 * from IPosDeviceConfigurationService.GetWindowConfig in a per-request DI scope. When anything
 * throws, it returns a newly constructed default WindowConfigurationDto and drops the exception.
 */
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.DTOs;
using miteRen.Core.Application.Client.Services;
using MediatR;
using Microsoft.Extensions.DependencyInjection;

namespace miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Queries;
public class GetWindowConfigQuery : IRequest<WindowConfigurationDto>
{
}

public class GetWindowConfigQueryHandler
  (IServiceScopeFactory serviceScopeFactory)
  : IRequestHandler<GetWindowConfigQuery, WindowConfigurationDto>
{
  public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

  public async Task<WindowConfigurationDto> Handle(GetWindowConfigQuery request, CancellationToken cancellationToken)
  {
    try
    {
      using IServiceScope scope = ServiceScopeFactory.CreateScope();
      IPosDeviceConfigurationService service = scope.ServiceProvider.GetRequiredService<IPosDeviceConfigurationService>();

      WindowConfigurationDto config = await service.GetWindowConfig(request, cancellationToken);

      return await Task.FromResult(config);
    }
    catch (Exception)
    {
      // Failures reach the caller as an ordinary, default-constructed object with no error
      // message. Callers cannot distinguish a failed read from stored default settings.
      return await Task.FromResult(new WindowConfigurationDto());
    }
  }
}
