/*
 * Request and handler that change the name of the draft invoice identified by Id. DraftName is
 * nullable, so null is passed on to the service as it is, while Id defaults to an empty string.
 * The handler resolves IInvoiceService in a new DI scope, awaits UpdateInvoiceDraftName and wraps
 * the returned bool in a success result. Any exception is returned as a failure result holding its
 * message.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Invoice.Services;

namespace miteRen.Core.Application.Client.Features.Invoice.Commands
{
    public class UpdateInvoiceDraftNameCommand : IRequest<Result<bool>>
    {
        public string Id { get; set; } = string.Empty;
        public string? DraftName { get; set; }
    }

    public class UpdateInvoiceDraftNameCommandHandler : IRequestHandler<UpdateInvoiceDraftNameCommand, Result<bool>>
    {
        public IServiceScopeFactory ServiceScopeFactory { get; }

        public UpdateInvoiceDraftNameCommandHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

        public async Task<Result<bool>> Handle(UpdateInvoiceDraftNameCommand command, CancellationToken cancellationToken)
        {
            try
            {
                using var scope = ServiceScopeFactory.CreateScope();

                var service = scope.ServiceProvider.GetRequiredService<IInvoiceService>();
                var parameter = await service.UpdateInvoiceDraftName(command, cancellationToken);

                return await Result<bool>.SuccessAsync(parameter);
            }
            catch (Exception ex)
            {
                return await Result<bool>.FailureAsync(ex.Message);
            }
        }
    }
}
