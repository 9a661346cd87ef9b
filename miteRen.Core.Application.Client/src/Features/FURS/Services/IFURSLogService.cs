/*
 * Defines writing and reading FURS log entries: AddFURSLog reports success as a bool, and
 * GetFURSLogs returns the entries for a query as a List.
 */
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Features.FURS.Commands;
using miteRen.Core.Application.Client.Features.FURS.Queries;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Features.FURS.Services
{
    public interface IFURSLogService
    {

        Task<bool> AddFURSLog(AddFURSLogCommand command, CancellationToken cancellationToken = default);


        Task<List<FURSLogDto>> GetFURSLogs(GetFURSLogQuery query, CancellationToken cancellationToken = default);
    }
}
