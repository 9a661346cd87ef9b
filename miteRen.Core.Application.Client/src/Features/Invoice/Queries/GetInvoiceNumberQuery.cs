/*
 * Requests an InvoiceNumberDto for a premise, device and year, with an IncludeDraft switch. The
 * handler resolves IInvoiceService in a new DI scope and calls GetInvoiceNumber. It returns the
 * DTO as a success Result, or the exception message as a failure.
 */
using MediatR;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Invoice.DTOs;
using miteRen.Core.Application.Client.Features.Invoice.Services;
using Microsoft.Extensions.DependencyInjection;

namespace miteRen.Core.Application.Client.Features.Invoice.Queries;

public class GetInvoiceNumberQuery : IRequest<Result<InvoiceNumberDto>>
{
    public string BusinessPremiseID { get; set; } = string.Empty;

    public string ElectronicDeviceID { get; set; } = string.Empty;
    /// <summary>
    /// Year is a non-nullable int, so an unset value reaches the service as 0, unlike the nullable
    /// Year of the list queries.
    /// </summary>
    public int Year { get; set; }
    public bool IncludeDraft { get; set; } = false;
}

public class GetInvoiceNumberQueryHandler : IRequestHandler<GetInvoiceNumberQuery, Result<InvoiceNumberDto>>
{
    public GetInvoiceNumberQueryHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<InvoiceNumberDto>> Handle(GetInvoiceNumberQuery request, CancellationToken cancellationToken)
    {
        try
        {
            using var scope = ServiceScopeFactory.CreateScope();

            var service = scope.ServiceProvider.GetRequiredService<IInvoiceService>();

            var data = await service.GetInvoiceNumber(request, cancellationToken);

            return await Result<InvoiceNumberDto>.SuccessAsync(data);
        }
        catch (Exception e)
        {
            return await Result<InvoiceNumberDto>.FailureAsync(e.Message);
        }
    }
}
