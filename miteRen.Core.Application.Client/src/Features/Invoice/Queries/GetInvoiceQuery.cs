/*
 * Fetches one invoice as an InvoiceDto by Id. The handler opens a DI scope, resolves
 * IInvoiceService, awaits GetInvoice and wraps the DTO in a success Result. Any exception becomes
 * a failure Result with its message.
 */
using MediatR;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Invoice.Services;
using Microsoft.Extensions.DependencyInjection;

namespace miteRen.Core.Application.Client.Features.Invoice.Queries;

public class GetInvoiceQuery : IRequest<Result<InvoiceDto>>
{
    /// <summary>
    /// Id has no default, so it is null unless set, and it goes to the service unchecked.
    /// </summary>
    public string Id { get; set; }
}

public class GetInvoiceQueryHandler : IRequestHandler<GetInvoiceQuery, Result<InvoiceDto>>
{
    public GetInvoiceQueryHandler(IServiceScopeFactory serviceScopeFactory)
    {
        ServiceScopeFactory = serviceScopeFactory;
    }

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<InvoiceDto>> Handle(GetInvoiceQuery request, CancellationToken cancellationToken)
    {
        try
        {
            // Awaiting inside the using block keeps scoped dependencies alive for the whole
            // GetInvoice call.
            using var scope = ServiceScopeFactory.CreateScope();

            var service = scope.ServiceProvider.GetRequiredService<IInvoiceService>();

            var data = await service.GetInvoice(request, cancellationToken);

            return await Result<InvoiceDto>.SuccessAsync(data);
        }
        catch (Exception e)
        {
            return await Result<InvoiceDto>.FailureAsync(e.Message);
        }
    }
}
