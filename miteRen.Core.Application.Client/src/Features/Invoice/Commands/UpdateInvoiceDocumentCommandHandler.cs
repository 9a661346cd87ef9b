/*
 * Resolves IInvoiceService in a new async DI scope, calls UpdateInvoiceDocument with the command,
 * and wraps the boolean it returns in a Result. Exceptions are turned into a failed Result with
 * the message.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Invoice.Services;

namespace miteRen.Core.Application.Client.Features.Invoice.Commands
{
    public class UpdateInvoiceDocumentCommandHandler : IRequestHandler<UpdateInvoiceDocumentCommand, Result<bool>>
    {
        public UpdateInvoiceDocumentCommandHandler(IServiceScopeFactory serviceScopeFactory)
        {
            ServiceScopeFactory = serviceScopeFactory;
        }

        public IServiceScopeFactory ServiceScopeFactory { get; }

        public async Task<Result<bool>> Handle(UpdateInvoiceDocumentCommand command, CancellationToken cancellationToken)
        {
            try
            {
                await using var scope = ServiceScopeFactory.CreateAsyncScope();

                var result = await scope.ServiceProvider.GetRequiredService<IInvoiceService>().UpdateInvoiceDocument(command, cancellationToken);

                // A false from the service still yields a successful Result, so callers have to
                // read the value as well as the success flag.
                return Result<bool>.Success(result);
            }
            catch (Exception ex)
            {
                return Result<bool>.Failure(ex.Message);
            }
        }
    }
}
