/*
 * Declares the parameter service: reading one or all parameters, saving ordinary and view
 * parameters, refreshing them from the server and setting the FURS number status parameter. Saves
 * and refreshes report their outcome as a boolean that callers must check.
 */
using miteRen.Core.Application.Client.Features.Parameter.Commands;
using miteRen.Core.Application.Client.Features.Parameter.DTOs;
using miteRen.Core.Application.Client.Features.Parameter.Queries;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Services
{
    public interface IParameterService
    {
        Task<ParameterDto> GetParameterAsync(GetParameterQuery query, CancellationToken cancellationToken = default);
        /// <summary>
        /// The list is nullable, so callers must handle a null result as well as an empty list.
        /// </summary>
        Task<List<ParameterDto>?> GetParametersAsync(GetParametersQuery query, CancellationToken cancellationToken = default);
        /// <summary>
        /// Synchronous counterpart of GetParameterAsync with the same query type, so the caller
        /// waits until a value is returned.
        /// </summary>
        ParameterDto GetParameter(GetParameterQuery query, CancellationToken cancellationToken = default);
        Task<bool> SaveParameter(SaveParameterCommand query, CancellationToken cancellationToken = default);

        /// <summary>
        /// Takes no arguments, unlike IRemoteParameterService.RefreshServerParameters, which needs
        /// a RefreshParametersCommand and returns the parameter list along with the flag.
        /// </summary>
        Task<bool> RefreshServerParameters(CancellationToken cancellationToken = default);
        Task<bool> SetFURSNumberStatusParameter( CancellationToken cancellationToken = default);
        Task<bool> SaveViewParameter(SaveViewParameterCommand command, CancellationToken cancellationToken = default);
    }
}
