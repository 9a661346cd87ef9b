/*
 * Defines item lookups and one insert. Counts, plain, EAN-based and search lookups return
 * synchronous results, compound and component items are streamed as IAsyncEnumerable, and
 * InsertItem reports its outcome as a Result.
 */
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using System.Collections.Generic;
using System.Threading;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.CodeTable.Commands;

namespace miteRen.Core.Application.Client.Features.CodeTable.Services
{
    public interface IItemService
    {
        int GetItemsCount(GetItemsCountQuery query, CancellationToken cancellationToken = default);

        IEnumerable<ItemDto> GetItems(GetItemsQuery query, CancellationToken cancellationToken = default);

        IEnumerable<ItemEANDto> GetItemsByEAN(GetItemsByEANQuery query, CancellationToken cancellationToken = default);

        IAsyncEnumerable<ItemDto> GetCompoundItems(GetCompoundItemsQuery query, CancellationToken cancellationToken = default);

        IAsyncEnumerable<ComponentItemDto> GetComponentItems(GetComponentItemsQuery query, CancellationToken cancellationToken = default);

        IEnumerable<ItemDto> GetItemSearch(GetItemSearchQuery query, CancellationToken cancellationToken = default);
        /// <summary>
        /// InsertItem is the only write operation here, and the only member that returns an
        /// awaitable Result instead of data.
        /// </summary>
        Task<Result> InsertItem(InsertItemCommand command, CancellationToken cancellationToken = default);
    }
}
