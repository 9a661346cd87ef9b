/*
 * Request and handler that pass a POS terminal log entry to IInvoiceService.SetPosTerminalLog. The
 * service already returns a Result, and the handler passes it back unchanged, so the service's own
 * success or failure and the returned log DTO reach the caller as the service built them. Only
 * exceptions thrown while resolving the service or during the call are turned into a failure
 * result with the message.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Invoice.Services;
using System;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Features.Invoice.Commands
{
    public class SetPOSTerminalLogCommand : IRequest<Result<InvoicePosTerminalLogDto>>
    {
        public InvoicePosTerminalLogDto Log { get; set; }
    }

    public class SetPOSTerminalLogCommandHandler : IRequestHandler<SetPOSTerminalLogCommand, Result<InvoicePosTerminalLogDto>>
    {
        public IServiceScopeFactory ServiceScopeFactory { get; }

        public SetPOSTerminalLogCommandHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

        public async Task<Result<InvoicePosTerminalLogDto>> Handle(SetPOSTerminalLogCommand command, CancellationToken cancellationToken)
        {
            try
            {
                using var scope = ServiceScopeFactory.CreateScope();

                var service = scope.ServiceProvider.GetRequiredService<IInvoiceService>();
                return await service.SetPosTerminalLog(command, cancellationToken);
            }
            catch (Exception ex)
            {
                return await Result<InvoicePosTerminalLogDto>.FailureAsync(ex.Message);
            }
        }
    }
}
