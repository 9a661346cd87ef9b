/*
 * Defines a synchronous lookup that returns the VAT items for a query as an IEnumerable, with an
 * optional cancellation token.
 */
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using miteRen.Common.DTOs;
using System.Collections.Generic;
using System.Threading;

namespace miteRen.Core.Application.Client.Features.CodeTable.Services
{
    public interface IVatItemService
    {
        IEnumerable<VatItemDto> GetItems(GetVatItemsQuery query, CancellationToken cancellationToken = default);
    }
}
