/*
 * Passes an optional LogType to IPosDeviceConfigurationService.SetLoggingLevel, resolving the
 * service in a new DI scope for each request. The returned flag becomes a successful Result<bool>.
 * Any exception becomes a failed Result holding its message.
 */
using miteRen.Common.Enumerations;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;
using MediatR;
using Microsoft.Extensions.DependencyInjection;

namespace miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Commands;

public class SetLoggingLevelCommand : IRequest<Result<bool>>
{
  /// <summary>
  /// Nullable with no default value. A null reaches the service unchanged.
  /// </summary>
  public LogType? LoggingLevel { get; set; }
}

public class SetLoggingLevelCommandHandler
  (IServiceScopeFactory serviceScopeFactory)
  : IRequestHandler<SetLoggingLevelCommand, Result<bool>>
{
  public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

  public async Task<Result<bool>> Handle(SetLoggingLevelCommand request, CancellationToken cancellationToken)
  {
    try
    {
      using IServiceScope scope = ServiceScopeFactory.CreateScope();
      IPosDeviceConfigurationService service = scope.ServiceProvider.GetRequiredService<IPosDeviceConfigurationService>();

      bool isOk = await service.SetLoggingLevel(request, cancellationToken);

      return await Result<bool>.SuccessAsync(isOk);
    }
    catch (Exception ex)
    {
      return await Result<bool>.FailureAsync(ex.Message);
    }
  }
}
