/*
 * Asks IInvoiceService.GetDraftInvoices for a list of draft InvoiceDto objects, passing along
 * premise, device, optional year, cashier and the current invoice Id. The handler runs the call in
 * a new DI scope and wraps the list in a Result.
 */
using MediatR;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Invoice.Services;
using Microsoft.Extensions.DependencyInjection;

namespace miteRen.Core.Application.Client.Features.Invoice.Queries;

public class GetDraftInvoicesQuery : IRequest<Result<List<InvoiceDto>>>
{
    public string BusinessPremiseID { get; set; } = string.Empty;
    public string ElectronicDeviceID { get; set; } = string.Empty;
    /// <summary>
    /// CurrentInvoiceId and CashierId have no default, so they are null unless set, unlike the two
    /// ID strings above, which start empty.
    /// </summary>
    public string CurrentInvoiceId { get; set; }
    public int? Year { get; set; }
    public string CashierId { get; set; }
}

public class GetDraftInvoicesQueryHandler : IRequestHandler<GetDraftInvoicesQuery, Result<List<InvoiceDto>>>
{
    public GetDraftInvoicesQueryHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<List<InvoiceDto>>> Handle(GetDraftInvoicesQuery request, CancellationToken cancellationToken)
    {
        try
        {
            using var scope = ServiceScopeFactory.CreateScope();
            var service = scope.ServiceProvider.GetRequiredService<IInvoiceService>();
            var data = await service.GetDraftInvoices(request, cancellationToken);
            return await Result<List<InvoiceDto>>.SuccessAsync(data);
        }
        catch (Exception e)
        {
            // Cancellation also ends here as a failure Result rather than as a thrown exception.
            return await Result<List<InvoiceDto>>.FailureAsync(e.Message);
        }
    }
}
