using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Services
{
    /// <summary>
    /// Downloads and launches the remote support client.
    /// </summary>
    public interface IRemoteAccessClientService
    {
        /// <summary>
        /// Reports whether the download succeeded, so OpenRemoteAccessClient is only meaningful
        /// after it.
        /// </summary>
        Task<bool> DownloadRemoteAccessClient();

        Task OpenRemoteAccessClient();
    }
}
