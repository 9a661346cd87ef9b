/*
 * Requests draft invoices for one premise and one device. Unlike its neighbours, the handler
 * returns the plain List<InvoiceDto> from IInvoiceService.GetEmptyDraftInvoices rather than a
 * Result wrapper.
 */
using MediatR;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Core.Application.Client.Features.Invoice.Services;
using Microsoft.Extensions.DependencyInjection;

namespace miteRen.Core.Application.Client.Features.Invoice.Queries;

public class GetEmptyDraftInvoicesQuery : IRequest<List<InvoiceDto>>
{
    public string BusinessPremiseID { get; set; } = string.Empty;
    public string ElectronicDeviceID { get; set; } = string.Empty;
}

public class GetEmptyDraftInvoicesQueryHandler : IRequestHandler<GetEmptyDraftInvoicesQuery, List<InvoiceDto>>
{
    public GetEmptyDraftInvoicesQueryHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<List<InvoiceDto>> Handle(GetEmptyDraftInvoicesQuery request, CancellationToken cancellationToken)
    {
        try
        {
            using var scope = ServiceScopeFactory.CreateScope();
            var service = scope.ServiceProvider.GetRequiredService<IInvoiceService>();
            // Awaiting before returning keeps the scope alive until the list has been produced.
            return await service.GetEmptyDraftInvoices(request, cancellationToken);
        }
        catch
        {
            // Any failure yields an empty list, so callers cannot tell an error apart from there
            // simply being no such drafts.
            return new();
        }
    }
}
