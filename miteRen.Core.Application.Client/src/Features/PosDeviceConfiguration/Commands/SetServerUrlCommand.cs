/*
 * Sends a URL string to IPosDeviceConfigurationService.SetUrlConfiguration inside a per-request DI
 * scope. The flag it returns is wrapped in a Result<bool>, and exceptions are reported as failed
 * Results with the message.
 */
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;
using MediatR;
using Microsoft.Extensions.DependencyInjection;

namespace miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Commands;

public class SetUrlCommand : IRequest<Result<bool>>
{
  /// <summary>
  /// Starts empty. The handler does not validate it, so an empty or malformed string goes to the
  /// service as it stands.
  /// </summary>
  public string URL { get; set; } = string.Empty;
}

public class SetUrlCommandHandler
  (IServiceScopeFactory serviceScopeFactory) : IRequestHandler<SetUrlCommand, Result<bool>>
{
  public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

  public async Task<Result<bool>> Handle(SetUrlCommand request, CancellationToken cancellationToken)
  {
    try
    {
      using IServiceScope scope = ServiceScopeFactory.CreateScope();
      IPosDeviceConfigurationService service = scope.ServiceProvider.GetRequiredService<IPosDeviceConfigurationService>();

      bool url = await service.SetUrlConfiguration(request, cancellationToken);

      return await Result<bool>.SuccessAsync(url);
    }
    catch (Exception ex)
    {
      return await Result<bool>.FailureAsync(ex.Message);
    }
  }
}
