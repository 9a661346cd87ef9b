/*
 * Looks up a certificate identifier for the device named by company, premise and device IDs. The
 * handler resolves IPosDeviceConfigurationService in a per-request DI scope and calls
 * GetCertificateId. The returned string is wrapped in a successful Result<string>. An exception
 * yields a failed Result holding its message.
 */
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Commands;
using MediatR;
using Microsoft.Extensions.DependencyInjection;

namespace miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Commands
{
    public class GetCertificateIdCommand : IRequest<Result<string>>
    {
        public string CompanyID { get; set; } = string.Empty;
        public string BusinessPremiseID { get; set; } = string.Empty;
        public string ElectronicDeviceID { get; set; } = string.Empty;
    }

    public class GetCertificateCommandHandler
  (IServiceScopeFactory serviceScopeFactory) : IRequestHandler<GetCertificateIdCommand, Result<string>>
  {
    public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

    public async Task<Result<string>> Handle(GetCertificateIdCommand request, CancellationToken cancellationToken)
    {
      try
      {
        using IServiceScope scope = ServiceScopeFactory.CreateScope();
        IPosDeviceConfigurationService service = scope.ServiceProvider.GetRequiredService<IPosDeviceConfigurationService>();

        // Although named isOk, this variable holds the identifier string. Any value, including
        // null or empty, is reported as success; only an exception makes the Result fail.
        string isOk = await service.GetCertificateId(request, cancellationToken);

        return await Result<string>.SuccessAsync(isOk);
      }
      catch (Exception ex)
      {
        return await Result<string>.FailureAsync(ex.Message);
      }
    }
  }
}
