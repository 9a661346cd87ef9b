/*
 * Resolves the invoice remote service from a new DI scope and returns its SetTechnicalCorrection
 * stream wrapped in a successful Result.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.RPC.Invoices.Commands;

public class SetTechnicalCorrectionCommandHandler : IRequestHandler<SetTechnicalCorrectionCommand, Result<IAsyncEnumerable<InvoiceDto>>>
{
    public IServiceScopeFactory ServiceScopeFactory { get; }

    public SetTechnicalCorrectionCommandHandler(IServiceScopeFactory serviceScopeFactory)
    {
        ServiceScopeFactory = serviceScopeFactory;
    }
    public async Task<Result<IAsyncEnumerable<InvoiceDto>>> Handle(SetTechnicalCorrectionCommand request, CancellationToken cancellationToken)
    {
        using var scope = ServiceScopeFactory.CreateScope();
        var service = scope.ServiceProvider.GetRequiredService<IInvoiceRemoteService>();
        // Nothing from the service is awaited or read here, so the Result only reports that the
        // stream was obtained, and the corrected invoices come as the caller enumerates it.
        var result = service.SetTechnicalCorrection(request, cancellationToken);
        return await Result<IAsyncEnumerable<InvoiceDto>>.SuccessAsync(result);
    }
}
