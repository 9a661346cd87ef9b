/*
 * Defines one synchronous lookup that returns the item groups for a query as an IEnumerable, with
 * optional cancellation.
 */
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using System.Collections.Generic;
using System.Threading;

namespace miteRen.Core.Application.Client.Features.CodeTable.Services
{
    public interface IItemGroupService
    {
        IEnumerable<ItemGroupDto> GetItems(GetItemGroupsQuery query, CancellationToken cancellationToken = default);
    }
}
