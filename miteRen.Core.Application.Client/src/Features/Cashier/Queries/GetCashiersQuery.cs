/*
 * Lists all cashiers: ICashierService.GetItems streams CashierDto items, which Handle collects
 * into a list and returns as a successful Result.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs.Cashier;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Features.Cashier.Queries
{
    public class GetCashiersQuery : IRequest<Result<List<CashierDto>>>
    {
    }

    public class GetCashiersQueryHandler : IRequestHandler<GetCashiersQuery, Result<List<CashierDto>>>
    {

        public GetCashiersQueryHandler(IServiceScopeFactory serviceFactory) => ServiceFactory = serviceFactory;

        public IServiceScopeFactory ServiceFactory { get; }

        public async Task<Result<List<CashierDto>>> Handle(GetCashiersQuery request, CancellationToken cancellationToken)
        {
            // Stays empty if the stream yields nothing, which gives a success Result with an empty
            // list rather than a failure.
            List<CashierDto> items = new List<CashierDto>();
            // The scope created here is disposed when this call ends, releasing scoped services
            // resolved from it.
            using IServiceScope scope = ServiceFactory.CreateScope();
            ICashierService CashierService = scope.ServiceProvider.GetRequiredService<ICashierService>();
            // The stream is read in full before Handle returns, so the scoped service is still
            // alive while items arrive; exceptions from the stream are not caught and propagate to
            // the caller.
            await foreach (CashierDto item in CashierService.GetItems(request, cancellationToken))
            {
                items.Add(item);
            }
            return await Result<List<CashierDto>>.SuccessAsync(items);
        }
    }
}
