/*
 * Answers GetVatItemsQuery with the VAT items from IVatItemService, copied into a list and wrapped
 * in a successful Result. Any exception raised while resolving the service or producing the items
 * becomes a failed Result carrying its message.
 */
using miteRen.Common.Constants;
using miteRen.Common.Models;
using miteRen.Core.Domain.Client.Entities;
using System.Collections.Generic;
using MediatR;
using miteRen.Common.DTOs;
using System.Linq;
using System.Threading;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Threading.Tasks;
using miteRen.Core.Application.Client.Features.CodeTable.Services;

namespace miteRen.Core.Application.Client.Features.CodeTable.Queries
{
    public class GetVatItemsQueryHandler : IRequestHandler<GetVatItemsQuery, Result<IEnumerable<VatItemDto>>>
    {
        public IServiceScopeFactory ServiceScopeFactory { get; }

        public GetVatItemsQueryHandler(IServiceScopeFactory serviceScopeFactory)
        {
            ServiceScopeFactory = serviceScopeFactory;
        }

        public async Task<Result<IEnumerable<VatItemDto>>> Handle(GetVatItemsQuery request, CancellationToken cancellationToken)
        {
            using IServiceScope scope = ServiceScopeFactory.CreateScope();

            // The scope is opened outside the try, so an exception from CreateScope itself is not
            // turned into a failed Result.
            try {
                var service = scope.ServiceProvider.GetRequiredService<IVatItemService>();
                // GetItems is not awaited; ToList copies its items synchronously inside the try
                // while the scope is alive, so errors raised while producing them are caught too.
                List<VatItemDto> items = service.GetItems(request, cancellationToken).ToList();
                return await Result<IEnumerable<VatItemDto>>.SuccessAsync(items);
            } catch (Exception ex){
                 return await Result<IEnumerable<VatItemDto>>.FailureAsync(ex.Message);
            }
        }
    }
}
