/*
 * Holds a minimum and a current client version as strings, both empty by default.
 */
namespace miteRen.Core.Application.Client.Features.RPC.Auth.DTOs;

public class CompatibilityInfoDto
{
    public string MinClientVersion { get; set; } = string.Empty;
    public string CurrentClientVersion { get; set; } = string.Empty;
}
