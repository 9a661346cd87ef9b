/*
 * Sends a device's company, premise and device identifiers to
 * IPosDeviceConfigurationService.ClearLicenseDate and reports the outcome as a Result<bool>. The
 * service answers with a nullable flag, which the handler collapses to a plain bool. The work runs
 * in a fresh DI scope for each request, and exceptions turn into failed Results carrying only the
 * message.
 */
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Services;
using MediatR;
using Microsoft.Extensions.DependencyInjection;

namespace miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Commands;

public class ClearLicenseDateCommand : AuthorizedRpcBase, IRequest<Result<bool>>
{
  public string CompanyID { get; set; } = string.Empty;
  public string BusinessPremiseID { get; set; } = string.Empty;
  public string ElectronicDeviceID { get; set; } = string.Empty;
}

public class ClearLicenseDateCommandHandler
  (IServiceScopeFactory serviceScopeFactory) : IRequestHandler<ClearLicenseDateCommand, Result<bool>>
{
  public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

  public async Task<Result<bool>> Handle(ClearLicenseDateCommand request, CancellationToken cancellationToken)
  {
    try
    {
      using IServiceScope scope = ServiceScopeFactory.CreateScope();
      IPosDeviceConfigurationService service = scope.ServiceProvider.GetRequiredService<IPosDeviceConfigurationService>();

      bool? success = await service.ClearLicenseDate(request, cancellationToken);

      // GetValueOrDefault maps a null answer to false. A null from the service and an explicit
      // false therefore both reach the caller as success with value false.
      return await Result<bool>.SuccessAsync(success.GetValueOrDefault());
    }
    catch (Exception ex)
    {
      return await Result<bool>.FailureAsync(ex.Message);
    }
  }
}
