using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Invoice.Services;
using miteRen.Device.Common.Interfaces;
using miteRen.Logger.Interfaces;

namespace miteRen.Core.Application.Client.Features.Invoice.Commands
{
    public class FinishInvoiceCommand : IRequest<Result<InvoiceDto>>
    {
        public string Id { get; set; } = string.Empty;
        public List<InvoicePaymentDto> Payments { get; set; } = new List<InvoicePaymentDto>();
        /// <summary>
        /// Null leaves the number to be chosen elsewhere; a value requests that specific invoice
        /// number.
        /// </summary>
        public int? InvoiceNumber { get; set; } = null;
        public int CompoundMode { get; set; } = 0; //posljeCisla djeca se pišu poslije broja //0, = poslije broja 1 =desno
        public bool IgnoreRecalculations { get; set; } = false; //zbog POS-a koji je turan kupcu da ne mogu na Cash tipkati iznos kao npr 148.84 pa onda budu caka fore da kad plati, uvijek placaju tocan iznos na racunu, u ovom studcaju ignorira se i iznos uplate i change, skine se sa kartice/pozelezi se kao realizirano (sto vec bude)
    }

    /// <summary>
    /// Finishes an invoice, either recalculated or exactly as given, then attaches loyalty points
    /// to the finished invoice.
    /// </summary>
    public class FinishInvoiceCommandHandler : IRequestHandler<FinishInvoiceCommand, Result<InvoiceDto>>
    {
        public IServiceScopeFactory ServiceScopeFactory { get; }
        public ILogger Logger { get; }

        public FinishInvoiceCommandHandler(IServiceScopeFactory serviceScopeFactory, ILogger logger)
        {
            ServiceScopeFactory = serviceScopeFactory;
            Logger = logger;
        }

        public async Task<Result<InvoiceDto>> Handle(FinishInvoiceCommand command, CancellationToken cancellationToken)
        {
            try
            {
                using var scope = ServiceScopeFactory.CreateScope();

                var service = scope.ServiceProvider.GetRequiredService<IInvoiceService>();
                
                // Finishing with no payments is allowed; it is only logged, at the most detailed level, so it
                // can be traced later.
                if(command.Payments.Count == 0)
                {
                    Logger.AddToLog("Invoice finish", "Finishing invoice without payments", LogType.Info);
                }

                InvoiceDto invoice;
                // When set, the as-is path is taken, so payment amounts and change are not
                // recalculated from the entered cash.
                if (command.IgnoreRecalculations)
                {
                    invoice = await service.FinishInvoiceAsIs(command, cancellationToken);
                }
                else
                {
                    invoice = await service.FinishInvoice(command, cancellationToken);
                }

                // Loyalty points are only added when an invoice came back; a null invoice is still
                // returned as a success below.
                if (invoice != null)
                {
                    // Runs after finishing, so the points reflect the final totals; if it throws,
                    // the already finished invoice is reported as a failure.
                    invoice = await service.SetLoyalityPoints(invoice, cancellationToken);
                }

                return await Result<InvoiceDto>.SuccessAsync(invoice);
            }
            catch (Exception ex)
            {
                return await Result<InvoiceDto>.FailureAsync(ex.Message);
            }
        }
    }
}
