/*
 * Handles a MediatR query for item copy documents by resolving the invoice remote service from a
 * new DI scope and wrapping the stream it returns in a Result. The whole request object, with its
 * document type and legal person id, is passed to that service, and exceptions raised while
 * obtaining the stream become a failed Result carrying only the exception message.
 */
using miteRen.Common.Models;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Common.Enumerations;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.RPC.Invoices.Queries;

public class GetItemCopyDocumentsQuery : AuthorizedRpcBase, IRequest<Result<IAsyncEnumerable<ItemCopyDocumentDto>>>
{
    /// <summary>
    /// ProformaInvoice is the default document type when the caller sets none.
    /// </summary>
    public ItemCopyDocumentType DocumentType { get; set; } = ItemCopyDocumentType.ProformaInvoice;

    /// <summary>
    /// Empty by default; the handler forwards it unchanged as part of the request.
    /// </summary>
    public string LegalPersonId { get; set; } = string.Empty;
}

public class GetItemCopyDocumentsQueryHandler : IRequestHandler<GetItemCopyDocumentsQuery, Result<IAsyncEnumerable<ItemCopyDocumentDto>>>
{
    public GetItemCopyDocumentsQueryHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<IAsyncEnumerable<ItemCopyDocumentDto>>> Handle(GetItemCopyDocumentsQuery request, CancellationToken cancellationToken)
    {
        try
        {
            using IServiceScope scope = ServiceScopeFactory.CreateScope();
            // GetRequiredService throws if no IInvoiceRemoteService is registered, and the catch
            // below turns that into a failure Result.
            IInvoiceRemoteService service = scope.ServiceProvider.GetRequiredService<IInvoiceRemoteService>();
            // Only failures raised while obtaining the stream are caught; errors thrown later
            // while enumerating it escape this try block.
            return await Result<IAsyncEnumerable<ItemCopyDocumentDto>>.SuccessAsync(service.GetItemCopyDocuments(request, cancellationToken));
        }
        catch (Exception e)
        {
            return await Result<IAsyncEnumerable<ItemCopyDocumentDto>>.FailureAsync(e.Message);
        }
    }
}
