/*
 * Resolves IPosDeviceConfigurationService in a new DI scope and calls GetCertificate with the
 * query. The returned CertificateInfoDto is wrapped through the awaited SuccessAsync, while
 * exceptions go through FailureAsync.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Certificate.DTOs;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Queries;

public class GetCertificateQueryHandler : IRequestHandler<GetCertificateQuery, Result<CertificateInfoDto>>
{
    public GetCertificateQueryHandler(IServiceScopeFactory serviceScopeFactory)
    {
        ServiceScopeFactory = serviceScopeFactory;
    }

    public IServiceScopeFactory ServiceScopeFactory { get; }    

    public async Task<Result<CertificateInfoDto>> Handle(GetCertificateQuery request, CancellationToken cancellationToken)
    {
        try
        {
            // This handler uses a synchronous scope, unlike its siblings. It is disposed with
            // Dispose rather than DisposeAsync when the try block exits.
            using var scope = ServiceScopeFactory.CreateScope();
                                
            var result = await scope.ServiceProvider.GetRequiredService<IPosDeviceConfigurationService>().GetCertificate(request, cancellationToken);    
           
            return await Result<CertificateInfoDto>.SuccessAsync(result);
        }
        catch (Exception ex)
        {
            // An exception from the scope, the resolution or the service call becomes a failure
            // carrying only its message.
            return await Result<CertificateInfoDto>.FailureAsync(ex.Message);
        }
    }
}
