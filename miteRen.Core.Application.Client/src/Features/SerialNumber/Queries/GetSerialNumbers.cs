/*
 * A query and its handler for an item's serial numbers, backed by ISerialNumberService, which
 * returns the whole list in one awaited call. Unlike the remote query, it does not derive from
 * AuthorizedRpcBase. The handler opens a new DI scope per request and passes the query, including
 * its EnumLocalizer, straight to the service.
 */
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Features.SerialNumber.Services;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using miteRen.Common.Localization.Services;

namespace miteRen.Core.Application.Client.Features.SerialNumber.Queries;

public class GetSerialNumbersQuery : IRequest<List<SerialNumberDto>>
{
    public string ItemCode { get; set; } = string.Empty;

    /// <summary>
    /// Stays null unless the caller sets it. The handler forwards it unchanged inside the query.
    /// </summary>
    public EnumLocalizer EnumLocalizer { get; set; } = null;
}

public class GetSerialNumbersQueryHandler : IRequestHandler<GetSerialNumbersQuery, List<SerialNumberDto>>
{
    public IServiceScopeFactory ServiceScopeFactory { get; }

    public GetSerialNumbersQueryHandler(
        IServiceScopeFactory serviceScopeFactory
        )
    {
        ServiceScopeFactory = serviceScopeFactory;
    }

    public async Task<List<SerialNumberDto>> Handle(GetSerialNumbersQuery request, CancellationToken cancellationToken)
    {
        using IServiceScope scope = ServiceScopeFactory.CreateScope();
        var service = scope.ServiceProvider.GetRequiredService<ISerialNumberService>();
        var serialNumbers = await service.GetSerialNumbers(request, cancellationToken);
        
        // Whatever the service returned, including null, is passed back as is.
        return await Task.FromResult(serialNumbers);
    }
    
}
