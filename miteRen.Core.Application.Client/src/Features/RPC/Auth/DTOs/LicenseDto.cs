/*
 * Two license timestamps; when unset, each holds DateTime.MinValue.
 */
namespace miteRen.Core.Application.Client.Features.RPC.Auth.DTOs;

public class LicenseDto
{
    public DateTime CheckLicenseTime { get; set; }
    public DateTime BlockLicenseTime { get; set; }
}
