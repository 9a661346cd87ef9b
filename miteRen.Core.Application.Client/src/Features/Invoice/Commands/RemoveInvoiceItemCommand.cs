/*
 * Request and handler for removing an item from an invoice. The handler resolves IInvoiceService
 * in a new DI scope, passes the command carrying the InvoiceItemDto to RemoveInvoiceItem and wraps
 * the returned bool in a success result. Exceptions are caught and returned as a failure result
 * that holds only the exception message, so the stack trace does not reach the caller.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Invoice.Services;

namespace miteRen.Core.Application.Client.Features.Invoice.Commands
{
    public class RemoveInvoiceItemCommand : IRequest<Result<bool>>
    {
        public InvoiceItemDto InvoiceItemDto { get; set; }
    }

    public class RemoveInvoiceItemCommandHandler : IRequestHandler<RemoveInvoiceItemCommand, Result<bool>>
    {
        public IServiceScopeFactory ServiceScopeFactory { get; }

        public RemoveInvoiceItemCommandHandler(IServiceScopeFactory serviceScopeFactory) =>
              ServiceScopeFactory = serviceScopeFactory;

        public async Task<Result<bool>> Handle(RemoveInvoiceItemCommand command, CancellationToken cancellationToken)
        {
            try
            {
                using var scope = ServiceScopeFactory.CreateScope();

                var service = scope.ServiceProvider.GetRequiredService<IInvoiceService>();

                var parameter = await service.RemoveInvoiceItem(command, cancellationToken);
                return await Result<bool>.SuccessAsync(parameter);
            }
            catch (Exception ex)
            {
                return await Result<bool>.FailureAsync(ex.Message);
            }
        }
    }
}
