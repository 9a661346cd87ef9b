/*
 * Asks IPosDeviceConfigurationService.SetLicenseDate to set a license date for the device
 * identified by company, premise and device IDs. The resulting LicenseDto is returned inside a
 * Result. A fresh DI scope is created for each request. A thrown exception is converted to a
 * failed Result carrying only its message, so the caller gets no LicenseDto in that case.
 */
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Features.RPC.Auth.DTOs;
using miteRen.Core.Application.Client.Services;
using MediatR;
using Microsoft.Extensions.DependencyInjection;

namespace miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Commands;

public class SetLicenseDateCommand : AuthorizedRpcBase, IRequest<Result<LicenseDto>>
{
  public string CompanyID { get; set; } = string.Empty;
  public string BusinessPremiseID { get; set; } = string.Empty;
  public string ElectronicDeviceID { get; set; } = string.Empty;
}

public class SetLicenseDateCommandHandler
  (IServiceScopeFactory serviceScopeFactory) : IRequestHandler<SetLicenseDateCommand, Result<LicenseDto>>
{
  public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

  public async Task<Result<LicenseDto>> Handle(SetLicenseDateCommand request, CancellationToken cancellationToken)
  {
    try
    {
      using IServiceScope scope = ServiceScopeFactory.CreateScope();
      IPosDeviceConfigurationService service = scope.ServiceProvider.GetRequiredService<IPosDeviceConfigurationService>();

      // Whatever the service returns, including null, is wrapped as a successful Result. Callers
      // should not treat success alone as proof that a LicenseDto is present.
      LicenseDto dto = await service.SetLicenseDate(request, cancellationToken);

      return await Result<LicenseDto>.SuccessAsync(dto);
    }
    catch (Exception ex)
    {
      return await Result<LicenseDto>.FailureAsync(ex.Message);
    }
  }
}
