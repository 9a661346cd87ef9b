/*
 * Contract for checking whether a client update is available and for starting it. Both methods
 * return a Result and take an optional cancellation token.
 */
using System.Threading.Tasks;

namespace miteRen.Presentation.Client.Services;

public interface IClientUpdateService
{
	Task<miteRen.Common.Models.Result<bool>> IsUpdateAvailableAsync(System.Threading.CancellationToken cancellationToken = default);
	Task<miteRen.Common.Models.Result> StartUpdateAsync(System.Threading.CancellationToken cancellationToken = default);
}
