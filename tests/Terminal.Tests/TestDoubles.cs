using GeneratedLocalization.miteRen.Infrastructure.Client;

namespace Terminal.Tests;

/// <summary>A localizer that answers every text with its key.</summary>
internal sealed class KeyLocalizer() : ClientLocalizer(null!)
{
    public override string Get(string key, params object[] arguments) => key;
}
