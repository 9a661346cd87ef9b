/*
 * Requests one draft invoice as an InvoiceDto, selected by an optional Id and the LastDraft and
 * EmptyDraft switches. The handler passes the whole query to IInvoiceService.GetDraftInvoice in a
 * fresh DI scope. It returns the DTO as a success Result, or the exception message as a failure.
 */
using MediatR;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Invoice.Services;
using Microsoft.Extensions.DependencyInjection;

namespace miteRen.Core.Application.Client.Features.Invoice.Queries;

public class GetDraftInvoiceQuery : IRequest<Result<InvoiceDto>>
{
    /// <summary>
    /// The handler does not interpret Id or either flag; all three are forwarded unchanged, and Id
    /// may be null.
    /// </summary>
    public string? Id { get; set; }
    public bool LastDraft { get; set; } = false;
    public bool EmptyDraft { get; set; } = false;
}

public class GetDraftInvoiceQueryHandler : IRequestHandler<GetDraftInvoiceQuery, Result<InvoiceDto>>
{
    public GetDraftInvoiceQueryHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<InvoiceDto>> Handle(GetDraftInvoiceQuery request, CancellationToken cancellationToken)
    {
        try
        {
            using var scope = ServiceScopeFactory.CreateScope();
            var service = scope.ServiceProvider.GetRequiredService<IInvoiceService>();
            var data = await service.GetDraftInvoice(request, cancellationToken);
            return await Result<InvoiceDto>.SuccessAsync(data);
        }
        catch (Exception e)
        {
            return await Result<InvoiceDto>.FailureAsync(e.Message);
        }
    }
}
