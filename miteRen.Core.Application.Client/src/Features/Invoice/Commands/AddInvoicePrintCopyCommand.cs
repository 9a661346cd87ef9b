/*
 * Request and handler that record a print copy of an invoice, identified by Id and given a
 * Description, both empty strings by default. The handler resolves IInvoiceService in its own DI
 * scope, awaits AddInvoicePrintCopy and wraps the returned DocumentPrintCopyDto in a success
 * result. Any exception becomes a failure result with its message.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Invoice.Services;

namespace miteRen.Core.Application.Client.Features.Invoice.Commands
{
    public class AddInvoicePrintCopyCommand : IRequest<Result<DocumentPrintCopyDto>>
    {
        public string Id { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
    }

    public class AddInvoicePrintCopyCommandHandler : IRequestHandler<AddInvoicePrintCopyCommand, Result<DocumentPrintCopyDto>>
    {
        public IServiceScopeFactory ServiceScopeFactory { get; }

        public AddInvoicePrintCopyCommandHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

        public async Task<Result<DocumentPrintCopyDto>> Handle(AddInvoicePrintCopyCommand command, CancellationToken cancellationToken)
        {
            try
            {
                // The scope is disposed when the method returns, after the awaited call, on both
                // the success path and the failure path.
                using var scope = ServiceScopeFactory.CreateScope();

                var service = scope.ServiceProvider.GetRequiredService<IInvoiceService>();
                
                var parameter = await service.AddInvoicePrintCopy(command, cancellationToken);
                return await Result<DocumentPrintCopyDto>.SuccessAsync(parameter);
            }
            catch (Exception ex)
            {
                return await Result<DocumentPrintCopyDto>.FailureAsync(ex.Message);
            }
        }
    }
}
