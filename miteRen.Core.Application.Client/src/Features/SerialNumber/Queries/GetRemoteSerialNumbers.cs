/*
 * A query and its handler that fetch serial numbers for an item through
 * IRemoteSerialNumberService. The service streams them as an async sequence. The handler resolves
 * the service from a fresh DI scope per call, which is disposed when Handle returns. It gathers
 * every streamed item into one list. The query derives from AuthorizedRpcBase, so it also carries
 * that base's members.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using miteRen.Common.DTOs;
using miteRen.Common.Models.Grpc;
using MediatR;
using miteRen.Core.Application.Client.Features.SerialNumber.Services;
using Microsoft.Extensions.DependencyInjection;

namespace miteRen.Core.Application.Client.Features.SerialNumber.Queries;

public class GetRemoteSerialNumbersQuery : AuthorizedRpcBase, IRequest<List<SerialNumberDto>>
{
    public string ItemCode { get; set; } = string.Empty;

}

public class GetRemoteSerialNumbersQueryHandler : IRequestHandler<GetRemoteSerialNumbersQuery, List<SerialNumberDto>>
{
    public IServiceScopeFactory ServiceScopeFactory { get; }

    public GetRemoteSerialNumbersQueryHandler(
        IServiceScopeFactory serviceScopeFactory
        )
    {
        ServiceScopeFactory = serviceScopeFactory;
    }

    public async Task<List<SerialNumberDto>> Handle(GetRemoteSerialNumbersQuery request, CancellationToken cancellationToken)
    {
        using IServiceScope scope = ServiceScopeFactory.CreateScope();
        var service = scope.ServiceProvider.GetRequiredService<IRemoteSerialNumberService>();
        List<SerialNumberDto> result = new List<SerialNumberDto>();

        // An empty stream yields an empty list, not null.
        await foreach (SerialNumberDto serialNumber in service.GetSerialNumbers(request, cancellationToken))
        {
            result.Add(serialNumber);
        }

        // The list is already complete, so Task.FromResult only wraps it.
        return await Task.FromResult(result);
    }
}
