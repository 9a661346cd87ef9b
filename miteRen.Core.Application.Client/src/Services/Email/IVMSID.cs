/*
 * Token contract built on Microsoft.Identity.Client: GetTokens returns an AuthenticationResult for
 * a user, a set of scopes and a code, and ClearTokenAsync takes a user to clear.
 */
using Microsoft.Identity.Client;

namespace miteRen.Core.Application.Client.Services.Email;

public interface IVMSID
{
    bool CommonStorage { get; set; }
    bool Test { get; set; }
    Task<AuthenticationResult> GetTokens(string user, IEnumerable<string> scopes, string code, bool test = false);
    Task ClearTokenAsync(string user);
    IEnumerable<string> SendEmailScopes();
}
