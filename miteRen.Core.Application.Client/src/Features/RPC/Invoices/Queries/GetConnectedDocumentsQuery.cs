/*
 * Asks the invoice remote service for ItemCopyDocumentDto records for a list of
 * ConnectedDocumentDto entries. The handler opens a DI scope, resolves IInvoiceRemoteService and
 * passes the whole query with the token to GetConnectedDocuments. It returns the resulting stream
 * inside a success result without enumerating it.
 */
using miteRen.Common.Models;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Services;
using System.Collections.Generic;

namespace miteRen.Core.Application.Client.Features.RPC.Invoices.Queries;

public class GetConnectedDocumentsQuery : AuthorizedRpcBase, IRequest<Result<IAsyncEnumerable<ItemCopyDocumentDto>>>
{
    /// <summary>
    /// Starts as an empty list, so a query the caller leaves unset sends no entries rather than
    /// null.
    /// </summary>
    public List<ConnectedDocumentDto> ConnectedDocuments { get; set; } = new();
}

public class GetConnectedDocumentsQueryHandler : IRequestHandler<GetConnectedDocumentsQuery, Result<IAsyncEnumerable<ItemCopyDocumentDto>>>
{
    public IServiceScopeFactory ServiceScopeFactory { get; }

    public GetConnectedDocumentsQueryHandler(IServiceScopeFactory serviceScopeFactory)
    {
        ServiceScopeFactory = serviceScopeFactory;
    }

    public async Task<Result<IAsyncEnumerable<ItemCopyDocumentDto>>> Handle(GetConnectedDocumentsQuery request, CancellationToken cancellationToken)
    {
        using IServiceScope scope = ServiceScopeFactory.CreateScope();
        var service = scope.ServiceProvider.GetRequiredService<IInvoiceRemoteService>();

        var result = service.GetConnectedDocuments(request, cancellationToken);

        return await Result<IAsyncEnumerable<ItemCopyDocumentDto>>.SuccessAsync(result);
    }
}
