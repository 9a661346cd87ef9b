/*
 * Handles GetCertificateIdCommand by resolving IPosDeviceConfigurationService in a new async DI
 * scope and calling GetCertificateId. The returned string is wrapped in a successful Result.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;


namespace miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Commands;

public class GetCertificateIdCommandHandler : IRequestHandler<GetCertificateIdCommand, Result<string>>
{
    public GetCertificateIdCommandHandler(IServiceScopeFactory serviceScopeFactory)
    {
        ServiceScopeFactory = serviceScopeFactory;
    }

    public IServiceScopeFactory ServiceScopeFactory { get; }    

    public async Task<Result<string>> Handle(GetCertificateIdCommand request, CancellationToken cancellationToken)
    {
        try
        {
            await using var scope = ServiceScopeFactory.CreateAsyncScope();

            var result = await scope.ServiceProvider.GetRequiredService<IPosDeviceConfigurationService>().GetCertificateId(request, cancellationToken);

            // The returned string is wrapped as success whatever its content. Only a thrown
            // exception leads to the failure branch.
            return Result<string>.Success(result);
        }
        catch (Exception ex)
        {
            // The failure carries the exception message only.
            return Result<string>.Failure(ex.Message);
        }

    }
}
