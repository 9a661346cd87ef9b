/*
 * Request and handler that ask IInvoiceService to discard a draft invoice. The command carries an
 * Id, empty by default, and a DiscardAll flag, false by default, whose effect is decided by the
 * service. The handler resolves the service in a new DI scope, wraps the returned bool in a
 * success result and turns any exception into a failure result with the message.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Invoice.Services;

namespace miteRen.Core.Application.Client.Features.Invoice.Commands
{
    public class DiscardDraftInvoiceCommand : IRequest<Result<bool>>
    {
        public string Id { get; set; } = string.Empty;
        public bool DiscardAll { get; set; } = false;
    }

    public class DiscardDraftInvoiceCommandHandler : IRequestHandler<DiscardDraftInvoiceCommand, Result<bool>>
    {
        public IServiceScopeFactory ServiceScopeFactory { get; }

        public DiscardDraftInvoiceCommandHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

        public async Task<Result<bool>> Handle(DiscardDraftInvoiceCommand command, CancellationToken cancellationToken)
        {
            try
            {
                using var scope = ServiceScopeFactory.CreateScope();

                var service = scope.ServiceProvider.GetRequiredService<IInvoiceService>();
                // A false return is still reported as a success.
                var parameter = await service.DiscardDraftInvoice(command, cancellationToken);

                return await Result<bool>.SuccessAsync(parameter);
            }
            catch (Exception ex)
            {
                return await Result<bool>.FailureAsync(ex.Message);
            }
        }
    }
}
