/*
 * Carries one device's certificate setting through MediatR to the POS device configuration service
 * and returns the outcome as a Result<bool>. For each request the handler opens a new DI scope,
 * resolves IPosDeviceConfigurationService from it, and calls AddSetCertificateConfig with the
 * whole command. A false from the service still comes back as a successful Result holding false.
 * Only a thrown exception produces a failure, and that failure keeps just the exception message.
 */
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;
using MediatR;
using Microsoft.Extensions.DependencyInjection;

namespace miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Commands
{
    public class AddCertificateConfigCommand : IRequest<Result<bool>>
    {
        public string CompanyID { get; set; } = string.Empty;
        public string BusinessPremiseID { get; set; } = string.Empty;
        public string ElectronicDeviceID { get; set; } = string.Empty;
        public string CertificateID { get; set; } = "";
        /// <summary>
        /// Defaults to false, so a command built without setting this flag forwards false to the
        /// service.
        /// </summary>
        public bool UsesServerCertificate { get; set; } = false;
    }

    public class AddCertificateConfigCommandHandler
  (IServiceScopeFactory serviceScopeFactory) : IRequestHandler<AddCertificateConfigCommand, Result<bool>>
  {
    public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

    public async Task<Result<bool>> Handle(AddCertificateConfigCommand request, CancellationToken cancellationToken)
    {
      try
      {
        using IServiceScope scope = ServiceScopeFactory.CreateScope();
        IPosDeviceConfigurationService service = scope.ServiceProvider.GetRequiredService<IPosDeviceConfigurationService>();

        bool isOk = await service.AddSetCertificateConfig(request, cancellationToken);

        return await Result<bool>.SuccessAsync(isOk);
      }
      catch (Exception ex)
      {
        return await Result<bool>.FailureAsync(ex.Message);
      }
    }
  }
}
