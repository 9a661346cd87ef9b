using System.Threading.Tasks;
using miteRen.Common.Models;

namespace miteRen.Core.Application.Client.Services
{
    /// <summary>
    /// Downloads and launches the remote support client.
    /// </summary>
    public interface IRemoteAccessClientService
    {
        /// <summary>
        /// Reports whether the download succeeded (with the reason when it did not), so
        /// OpenRemoteAccessClient is only meaningful after it.
        /// </summary>
        Task<Result> DownloadRemoteAccessClient();

        Task<Result> OpenRemoteAccessClient();
    }
}
