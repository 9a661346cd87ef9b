/*
 * Answers the MediatR query asking whether a certificate is set and valid. It opens a fresh DI
 * scope, resolves ICertificateSelectionService from that scope, and returns that service's own
 * response unchanged.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.Models;
using miteRen.Device.Common.Interfaces;

namespace miteRen.Core.Application.Client.Features.Certificate.Queries
{
    public class IsCertificateSetAndValidQueryHandler(IServiceScopeFactory serviceScopeFactory) : IRequestHandler<IsCertificateSetAndValidQuery, CertificateValidityResponseModel>
    {
        public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

        public async Task<CertificateValidityResponseModel> Handle(IsCertificateSetAndValidQuery request, CancellationToken cancellationToken)
        {
            try
            {
                using IServiceScope scope = ServiceScopeFactory.CreateScope();
                ICertificateSelectionService certificateService = scope.ServiceProvider.GetRequiredService<ICertificateSelectionService>();
                return await certificateService.IsCertificateSetAndValid();
            }
            catch (Exception ex)
            {
                // Any failure, including cancellation, comes back as an unset, invalid result
                // carrying the exception message, so this handler never throws.
                return new CertificateValidityResponseModel
                {
                    IsSet = false,
                    IsValid = false,
                    ErrorMessage = ex.Message
                };
            }
        }
    }
}
