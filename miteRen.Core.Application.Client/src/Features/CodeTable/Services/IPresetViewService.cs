/*
 * Defines an asynchronous lookup that returns the preset views for a query as a fully built List
 * rather than a stream.
 */
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Features.CodeTable.Services
{
    public interface IPresetViewService
    {
        Task<List<PresetViewDto>> GetItems(GetPresetViewsQuery query, CancellationToken cancellationToken = default);
    }
}
