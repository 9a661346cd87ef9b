/*
 * Defines the command that sets whether an invoice is fiscal, together with its handler. The
 * handler resolves IInvoiceService in a new async DI scope, calls UpdateInvoiceFiscalChoice with
 * the command, and turns the boolean it gets back into a plain Result without a value.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Invoice.Services;

namespace miteRen.Core.Application.Client.Features.Invoice.Commands
{

    public class UpdateInvoiceFiscalChoiceCommand : IRequest<Result>
    {
        public string Id { get; set; } = string.Empty;
        public bool IsFiscalInvoice { get; set; }
    }

    public class UpdateInvoiceFiscalChoiceCommandHandler : IRequestHandler<UpdateInvoiceFiscalChoiceCommand, Result>
    {
        public UpdateInvoiceFiscalChoiceCommandHandler(IServiceScopeFactory serviceScopeFactory)
        {
            ServiceScopeFactory = serviceScopeFactory;
        }

        public IServiceScopeFactory ServiceScopeFactory { get; }

        public async Task<Result> Handle(UpdateInvoiceFiscalChoiceCommand command, CancellationToken cancellationToken)
        {
            try
            {
                await using var scope = ServiceScopeFactory.CreateAsyncScope();

                var result = await scope.ServiceProvider.GetRequiredService<IInvoiceService>().UpdateInvoiceFiscalChoice(command, cancellationToken);

                // Unlike UpdateInvoiceDocumentCommandHandler, a false from the service becomes a
                // failure with the fixed message "Failed saving!". Success here therefore means
                // the service reported the save as done.
                if (result)
                    return Result.Success();
                else
                    return Result.Failure("Failed saving!");

            }
            catch (Exception ex)
            {
                // Exceptions become failures carrying their message, so callers cannot tell them
                // apart from a false by type.
                return Result.Failure(ex.Message);
            }
        }
    }
}
