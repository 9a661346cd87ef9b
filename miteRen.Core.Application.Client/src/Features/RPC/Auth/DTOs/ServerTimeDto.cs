/*
 * Wraps one server timestamp, which is DateTime.MinValue when unset.
 */
namespace miteRen.Core.Application.Client.Features.RPC.Auth.DTOs;

public class ServerTimeDto
{
    public DateTime ServerTime { get; set; }
}
