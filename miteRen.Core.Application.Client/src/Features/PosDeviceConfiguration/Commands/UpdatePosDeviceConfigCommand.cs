/*
 * Updates a device configuration entry keyed by company, premise and device IDs. The command also
 * carries a server id and an optional URL. The handler resolves IPosDeviceConfigurationService
 * from a new DI scope, calls UpdatePosDeviceConfig with the whole command, and wraps the returned
 * flag in a Result<bool>. Exceptions become failed Results holding only the message.
 */
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Services;
using MediatR;
using Microsoft.Extensions.DependencyInjection;


namespace miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Commands;
public class UpdatePosDeviceConfigCommand : IRequest<Result<bool>>
{
  public string CompanyID { get; set; } = string.Empty;
  public string BusinessPremiseID { get; set; } = string.Empty;
  public string ElectronicDeviceID { get; set; } = string.Empty;
  public string ServerId { get; set; } = string.Empty;
  /// <summary>
  /// Unlike the other fields, which default to empty strings, Url is nullable and starts as null.
  /// The service therefore receives null when no URL is set.
  /// </summary>
  public string? Url { get; set; }
}

public class UpdatePosDeviceConfigCommandHandler
  (IServiceScopeFactory serviceScopeFactory) : IRequestHandler<UpdatePosDeviceConfigCommand, Result<bool>>
{
  public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

  public async Task<Result<bool>> Handle(UpdatePosDeviceConfigCommand request, CancellationToken cancellationToken)
  {
    try
    {
      using IServiceScope scope = ServiceScopeFactory.CreateScope();
      IPosDeviceConfigurationService service = scope.ServiceProvider.GetRequiredService<IPosDeviceConfigurationService>();

      bool isOk = await service.UpdatePosDeviceConfig(request, cancellationToken);

      return await Result<bool>.SuccessAsync(isOk);
    }
    catch (Exception ex)
    {
      return await Result<bool>.FailureAsync(ex.Message);
    }
  }
}
