/*
 * Wraps an InvoiceItemDto in a request whose handler opens a DI scope, passes the whole command to
 * IInvoiceService.UpdateInvoiceItem and returns its bool inside a Result.
 */
using MediatR;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Invoice.Services;
using Microsoft.Extensions.DependencyInjection;

namespace miteRen.Core.Application.Client.Features.Invoice.Commands;

public class UpdateInvoiceItemCommand : IRequest<Result<bool>>
{
    /// <summary>
    /// This has no default, so it is null unless the sender sets it; the handler passes it on
    /// without checking.
    /// </summary>
    public InvoiceItemDto InvoiceItemDto { get; set; }
}

public class UpdateInvoiceItemCommandHandler : IRequestHandler<UpdateInvoiceItemCommand, Result<bool>>
{
    public UpdateInvoiceItemCommandHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<bool>> Handle(UpdateInvoiceItemCommand command, CancellationToken cancellationToken)
    {
        try
        {
            using var scope = ServiceScopeFactory.CreateScope();
            var service = scope.ServiceProvider.GetRequiredService<IInvoiceService>();
            var result = await service.UpdateInvoiceItem(command, cancellationToken);
            return await Result<bool>.SuccessAsync(result);
        }
        catch (Exception e)
        {
            // Exceptions from scope creation, service resolution or the update itself all end here
            // as a failure Result.
            return await Result<bool>.FailureAsync(e.Message);
        }
    }
}
