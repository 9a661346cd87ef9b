// Stand-in for the Microsoft sign-in (MSAL against Microsoft's identity service, which is not rebuilt
// here): the authorization code the relay hands back is taken as the user's access token and kept by
// VMSIDMediator for thirty minutes, so the Graph path runs without real tokens.
using Microsoft.Identity.Client;
using miteRen.Core.Application.Client.Services.Email;

namespace miteRen.Presentation.Client.Services.Email;

public class VMSID : IVMSID
{
    private readonly VMSIDMediator Mediator;

    public VMSID(VMSIDMediator mediator)
    {
        Mediator = mediator;
    }

    public bool CommonStorage { get; set; }

    public bool Test
    {
        get => Mediator.Test;
        set => Mediator.Test = value;
    }

    public Task<AuthenticationResult> GetTokens(string user, IEnumerable<string> scopes, string code, bool test = false)
    {
        Test = test;
        if (!string.IsNullOrEmpty(code))
            Mediator.UpdateCodeUser(code, user);
        var token = Mediator.GetToken(user);
        if (token == null)
            return Task.FromResult<AuthenticationResult>(null!);
        var expires = DateTimeOffset.Now.AddMinutes(30);
        return Task.FromResult(new AuthenticationResult(token, false, user, expires, expires, string.Empty, null, string.Empty, scopes, Guid.NewGuid()));
    }

    public Task ClearTokenAsync(string user)
    {
        Mediator.RemoveToken(user);
        return Task.CompletedTask;
    }

    /// <summary>The scopes of the consent page that EmailService opens for Microsoft accounts.</summary>
    public IEnumerable<string> SendEmailScopes() => ["openid", "profile", "offline_access", "email", "https://graph.microsoft.com/Mail.Send"];
}
