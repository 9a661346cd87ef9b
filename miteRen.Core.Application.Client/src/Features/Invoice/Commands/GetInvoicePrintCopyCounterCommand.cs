/*
 * Request and handler that fetch the print copy count of the invoice with the given Id. The
 * handler resolves IInvoiceService in a new DI scope, awaits GetInvoicePrintCopyCounter and wraps
 * the nullable count, null included, in a success result. Any exception becomes a failure result
 * carrying only its message.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Invoice.Services;

namespace miteRen.Core.Application.Client.Features.Invoice.Commands
{
    public class GetInvoicePrintCopyCounterCommand : IRequest<Result<int?>>
    {
        /// <summary>
        /// Empty by default, so callers must set it.
        /// </summary>
        public string Id { get; set; } = string.Empty;
    }

    public class GetInvoicePrintCopyCounterCommandHandler : IRequestHandler<GetInvoicePrintCopyCounterCommand, Result<int?>>
    {
        public IServiceScopeFactory ServiceScopeFactory { get; }

        public GetInvoicePrintCopyCounterCommandHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

        public async Task<Result<int?>> Handle(GetInvoicePrintCopyCounterCommand command, CancellationToken cancellationToken)
        {
            try
            {
                using var scope = ServiceScopeFactory.CreateScope();

                var service = scope.ServiceProvider.GetRequiredService<IInvoiceService>();
                var parameter = await service.GetInvoicePrintCopyCounter(command, cancellationToken);
                return await Result<int?>.SuccessAsync(parameter);
            }
            catch (Exception ex)
            {
                return await Result<int?>.FailureAsync(ex.Message);
            }
        }
    }
}
