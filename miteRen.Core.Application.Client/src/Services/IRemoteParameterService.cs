/*
 * Server-side counterpart for parameters: it saves ordinary and view parameters and refreshes
 * them, returning the success flag together with the parameters received.
 */
using miteRen.Core.Application.Client.Features.Parameter.DTOs;
using miteRen.Core.Application.Client.Features.RPC.Parameters.Commands;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Services
{
    public interface IRemoteParameterService
    {
        Task<bool> SaveParameter(SaveParameterCommand command, CancellationToken cancellationToken = default);
        Task<(bool success, List<ParameterDto> parameters)> RefreshServerParameters(RefreshParametersCommand command, CancellationToken cancellationToken = default);

        Task<bool> SaveViewParameter(SaveViewParameterCommand command, CancellationToken cancellationToken = default);
    }
}
