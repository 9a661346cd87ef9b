/*
 * Outcome flag and message; the defaults describe a failure with an empty message.
 */
namespace miteRen.Core.Application.Client.Features.RPC.Auth.DTOs;

public class StatusDto
{
    public bool Success { get; set; } = false;
    public string Message { get; set; } = string.Empty;
}
