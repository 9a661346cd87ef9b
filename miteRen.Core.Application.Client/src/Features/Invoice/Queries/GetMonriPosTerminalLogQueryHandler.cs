/*
 * Fetches one terminal log entry by resolving IInvoiceService in a new async DI scope and calling
 * GetInvoicePosTerminalLog with the whole query. A found entry is wrapped in a successful Result.
 * A null or an exception becomes a failure.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Invoice.Services;

namespace miteRen.Core.Application.Client.Features.Invoice.Queries
{
    public class GetMonriPosTerminalLogQueryHandler : IRequestHandler<GetMonriPosTerminalLogQuery, Result<InvoiceMonriPosTerminalLogDto>>
    {
        public GetMonriPosTerminalLogQueryHandler(IServiceScopeFactory serviceScopeFactory)
        {
            ServiceScopeFactory = serviceScopeFactory;
        }

        public IServiceScopeFactory ServiceScopeFactory { get; }

        public async Task<Result<InvoiceMonriPosTerminalLogDto>> Handle(GetMonriPosTerminalLogQuery request, CancellationToken cancellationToken)
        {
            try
            {
                await using var scope = ServiceScopeFactory.CreateAsyncScope();

                // The service receives the complete query, so any matching on InvoiceId and
                // TransactionSequence happens there.
                var result = await scope.ServiceProvider.GetRequiredService<IInvoiceService>().GetInvoicePosTerminalLog(request, cancellationToken);
               
                // A null reply is treated as not found and reported as a failure with the fixed
                // message "Log not found!". Callers never receive a successful Result holding
                // null.
                if (result != null)
                {
                    return Result<InvoiceMonriPosTerminalLogDto>.Success(result);
                }
                else
                {
                    return  Result<InvoiceMonriPosTerminalLogDto>.Failure("Log not found!");
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the scope, the resolution or the call become failures carrying
                // only the exception message.
                return Result<InvoiceMonriPosTerminalLogDto>.Failure(ex.Message);
            }

        }
    }
}
