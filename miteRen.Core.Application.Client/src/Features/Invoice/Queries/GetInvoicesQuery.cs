/*
 * Carries Skip and Take, premise, device, year, invoice number and cashier values, plus the
 * Unfiscalized and Unsynchronized switches, to IInvoiceService.GetInvoices. The handler runs the
 * call in a fresh DI scope and returns the list as a success Result, or the exception message as a
 * failure.
 */
using MediatR;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Invoice.Services;
using Microsoft.Extensions.DependencyInjection;

namespace miteRen.Core.Application.Client.Features.Invoice.Queries;

public class GetInvoicesQuery : IRequest<Result<List<InvoiceDto>>>
{
    /// <summary>
    /// Skip, Take, Year and InvoiceNumber are nullable, so leaving one unset sends null rather than
    /// 0; the handler applies none of them itself.
    /// </summary>
    public int? Skip { get; set; }
    public int? Take { get; set; }
    public string BusinessPremiseID { get; set; } = string.Empty;
    public string ElectronicDeviceID { get; set; } = string.Empty;
    public int? Year { get; set; }
    public int? InvoiceNumber { get; set; }
    public string CashierId { get; set; }
    public bool Unfiscalized { get; set; } = false;
    public bool Unsynchronized { get; set; } = false;
}

public class GetInvoicesQueryHandler : IRequestHandler<GetInvoicesQuery, Result<List<InvoiceDto>>>
{
    public GetInvoicesQueryHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<List<InvoiceDto>>> Handle(GetInvoicesQuery request, CancellationToken cancellationToken)
    {
        try
        {
            using var scope = ServiceScopeFactory.CreateScope();

            var service = scope.ServiceProvider.GetRequiredService<IInvoiceService>();

            var data = await service.GetInvoices(request, cancellationToken);

            return await Result<List<InvoiceDto>>.SuccessAsync(data);
        }
        catch (Exception e)
        {
            return await Result<List<InvoiceDto>>.FailureAsync(e.Message);
        }
    }
}
