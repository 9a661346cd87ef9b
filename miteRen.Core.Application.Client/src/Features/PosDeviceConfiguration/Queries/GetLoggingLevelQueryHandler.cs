/*
 * Reads the current logging level through IPosDeviceConfigurationService.GetLoggingLevel, resolved
 * from a new DI scope per request. The nullable LogType it returns is wrapped in a successful
 * Result, and an exception becomes a failed Result with its message.
 */
using miteRen.Common.Enumerations;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;
using Microsoft.Extensions.DependencyInjection;
using MediatR;

namespace miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Queries
{
    public class GetLoggingLevelQueryHandler
  (IServiceScopeFactory serviceScopeFactory) : IRequestHandler<GetLoggingLevelQuery, Result<LogType?>>
  {
    public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

    public async Task<Result<LogType?>> Handle(GetLoggingLevelQuery request, CancellationToken cancellationToken)
    {
      try
      {
        using IServiceScope scope = ServiceScopeFactory.CreateScope();
        IPosDeviceConfigurationService service = scope.ServiceProvider.GetRequiredService<IPosDeviceConfigurationService>();

        // A null level is still reported as success. Callers must check the Result's success state
        // before treating a null value as a failure.
        LogType? data = await service.GetLoggingLevel(request, cancellationToken);

        return await Result<LogType?>.SuccessAsync(data);
      }
      catch (Exception ex)
      {
        return await Result<LogType?>.FailureAsync(ex.Message);
      }
    }
  }
}
