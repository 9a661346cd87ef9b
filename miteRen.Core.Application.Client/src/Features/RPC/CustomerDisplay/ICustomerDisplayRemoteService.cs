/*
 * Contract for the customer display package: one call fetches the package's metadata for a query,
 * and the other downloads the package into a stream that the caller supplies.
 */
using miteRen.Common.DTOs.CustomerDisplay;

namespace miteRen.Core.Application.Client.Features.RPC.CustomerDisplay;

public interface ICustomerDisplayRemoteService
{
    Task<CustomerDisplayPackageInfoDto> GetPackageInfoAsync(GetCustomerDisplayPackageInfoQuery query, CancellationToken cancellationToken = default);
    Task DownloadPackageAsync(
        DownloadCustomerDisplayPackageCommand command,
        Stream destination,
        CancellationToken cancellationToken = default);
}
