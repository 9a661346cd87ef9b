/*
 * Login reply: a status that may be null, plus an API key string.
 */
namespace miteRen.Core.Application.Client.Features.RPC.Auth.DTOs;

public class LoginDto
{
    public StatusDto Status { get; set; }
    public string APIKey { get; set; } = string.Empty;
}
