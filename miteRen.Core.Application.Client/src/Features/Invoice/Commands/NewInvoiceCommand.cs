/*
 * Request and handler that hand a new InvoiceDto to IInvoiceService.NewInvoice. The handler
 * creates a DI scope per call, resolves the service, awaits the call inside the scope and wraps
 * the returned bool in a success result. A false return is still a success, while any exception,
 * such as one for an unregistered service, becomes a failure result with only the message.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Invoice.Services;
using System.Text.Json;
using static System.Net.Mime.MediaTypeNames;

namespace miteRen.Core.Application.Client.Features.Invoice.Commands
{
    public class NewInvoiceCommand : IRequest<Result<bool>>
    {
        /// <summary>
        /// Not initialized, so it is null unless the sender sets it.
        /// </summary>
        public InvoiceDto Invoice { get; set; }
    }

    public class NewInvoiceCommandHandler : IRequestHandler<NewInvoiceCommand, Result<bool>>
    {
        public IServiceScopeFactory ServiceScopeFactory { get; }

        public NewInvoiceCommandHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

        public async Task<Result<bool>> Handle(NewInvoiceCommand command, CancellationToken cancellationToken)
        {
            try
            {
                using var scope = ServiceScopeFactory.CreateScope();

                var service = scope.ServiceProvider.GetRequiredService<IInvoiceService>();
                
                var parameter = await service.NewInvoice(command, cancellationToken);
                return await Result<bool>.SuccessAsync(parameter);
            }
            catch (Exception ex)
            {
                return await Result<bool>.FailureAsync(ex.Message);
            }
        }
    }
}
