/*
 * Holds a token string with its header and payload text, each empty by default.
 */
namespace miteRen.Core.Application.Client.Features.FURS.Model;

public class JWTToken
{
    public string HeaderString { get; set; } = string.Empty;
    public string PayloadString { get; set; } = string.Empty;
    public string Token { get; set; } = string.Empty;
}
