/*
 * Declares an asynchronous call that sends a SendLogsCommand to a remote receiver and reports
 * success as a boolean.
 */
using miteRen.Core.Application.Client.Features.Logger.Commands;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Services
{
    public interface ILogRemoteEmitter
    {
        Task<bool> EmitLogRemotely(SendLogsCommand command, CancellationToken cancellationToken= default);
    }
}
