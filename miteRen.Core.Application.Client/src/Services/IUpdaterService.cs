/*
 * Downloads installers and checks client compatibility. One download overload takes a URL and file
 * name with defaults, another takes a GetInstallerQuery, and OpenInstaller opens a file by the
 * same default name. IsClientCompatible returns a VersionCompatibilityDto.
 */
using miteRen.Common.DTOs.Version;
using miteRen.Core.Application.Client.Features.Updater.Queries;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Services
{
    public interface IUpdaterService
    {
        Task<bool> DownloadLastVersion(string URL = "http://localhost:8090",string FileName="miteRen.exe");
        Task<bool> DownloadLastVersion(GetInstallerQuery request, CancellationToken cancellationToken);
        Task OpenInstaller(string FileName="miteRen.exe");

        Task<VersionCompatibilityDto> IsClientCompatible(IsClientCompatibleQuery request, CancellationToken cancellationToken = default);
        Task<bool> DownloadPublicInstallerAsync(GetPublicInstallerQuery request, CancellationToken cancellationToken = default);
    }
}
