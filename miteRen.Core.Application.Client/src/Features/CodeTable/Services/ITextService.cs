/*
 * Defines a synchronous lookup that returns the text records for a query as an IEnumerable, with
 * optional cancellation.
 */
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using System.Collections.Generic;
using System.Threading;

namespace miteRen.Core.Application.Client.Features.CodeTable.Services
{
    public interface ITextService
    {
        IEnumerable<TextDto> GetItems(GetTextsQuery query, CancellationToken cancellationToken = default);
    }
}
