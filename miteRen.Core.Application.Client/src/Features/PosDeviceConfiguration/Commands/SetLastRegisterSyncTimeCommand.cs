/*
 * Records when a device's register was last synchronised. The command identifies the device by
 * company, premise and device IDs and carries a timestamp. The handler hands it to
 * IPosDeviceConfigurationService.SetLastRegisterSyncTime in a per-request DI scope and wraps the
 * returned flag in a Result<bool>. Exceptions become failed Results with the message.
 */
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;
using MediatR;
using Microsoft.Extensions.DependencyInjection;

namespace miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Commands;

public class SetLastRegisterSyncTimeCommand : IRequest<Result<bool>>
{
  public string CompanyID { get; set; } = string.Empty;
  public string BusinessPremiseID { get; set; } = string.Empty;
  public string ElectronicDeviceID { get; set; } = string.Empty;
  /// <summary>
  /// Unset, this is DateTime.MinValue. The handler passes it on as given, with no change to its
  /// Kind or value.
  /// </summary>
  public DateTime LastRegisterSyncTime { get; set; }
}

public class SetLastRegisterSyncTimeCommandHandler
  (IServiceScopeFactory serviceScopeFactory) : IRequestHandler<SetLastRegisterSyncTimeCommand, Result<bool>>
{
  public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

  public async Task<Result<bool>> Handle(SetLastRegisterSyncTimeCommand request, CancellationToken cancellationToken)
  {
    try
    {
      using IServiceScope scope = ServiceScopeFactory.CreateScope();
      IPosDeviceConfigurationService service = scope.ServiceProvider.GetRequiredService<IPosDeviceConfigurationService>();

      // The variable is named url but holds the service's success flag.
      bool url = await service.SetLastRegisterSyncTime(request, cancellationToken);

      return await Result<bool>.SuccessAsync(url);
    }
    catch (Exception ex)
    {
      return await Result<bool>.FailureAsync(ex.Message);
    }
  }
}
