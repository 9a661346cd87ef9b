/*
 * Reads the item copy document type through the device configuration service and returns it in a
 * Result; the type is nullable, like PosDeviceConfigurationDto.DocumentType.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.Enumerations;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Queries;

public class GetItemCopyDocumentTypeQuery : IRequest<Result<ItemCopyDocumentType?>>
{
   
}

public class GetItemCopyDocumentTypeQueryHandler : IRequestHandler<GetItemCopyDocumentTypeQuery, Result<ItemCopyDocumentType?>>
{
    /// <summary>
    /// Declared before the constructor here but set the same way, once, from the injected factory.
    /// </summary>
    public IServiceScopeFactory ServiceScopeFactory { get; }

    public GetItemCopyDocumentTypeQueryHandler(IServiceScopeFactory serviceScopeFactory)
    {
        ServiceScopeFactory = serviceScopeFactory;
    }

    public async Task<Result<ItemCopyDocumentType?>> Handle(GetItemCopyDocumentTypeQuery request, CancellationToken cancellationToken)
    {
        try
        {
            using var scope = ServiceScopeFactory.CreateScope();
            {
                var service = scope.ServiceProvider.GetRequiredService<IPosDeviceConfigurationService>();
                var data = await service.GetItemCopyDocumentType(request, cancellationToken);
                // A null document type is passed on as successful data, not turned into a failure.
                return await Result<ItemCopyDocumentType?>.SuccessAsync(data);
            }
        }
        catch (Exception ex)
        {
            // Any exception becomes a failed Result carrying its message.
            return await Result<ItemCopyDocumentType?>.FailureAsync(ex.Message);
        }
    }
}
