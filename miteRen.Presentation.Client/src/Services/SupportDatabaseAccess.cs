/*
 * A one-shot permission flag. GrantAfterAuthorization sets it, Consume returns it and clears it at
 * the same time so one grant allows exactly one use, and Revoke clears it without reading it.
 */
using Microsoft.AspNetCore.Components;

namespace miteRen.Presentation.Client.Services;

public sealed class SupportDatabaseAccess
{
    private bool _grant;

    public void GrantAfterAuthorization() =>
        _grant = true;

    public bool Consume()
    {
        var granted = _grant;
        _grant = false;
        return granted;
    }

    public void Revoke() =>
        _grant = false;
}
