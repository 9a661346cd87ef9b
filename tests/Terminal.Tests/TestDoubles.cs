using System.Reflection;
using GeneratedLocalization.miteRen.Infrastructure.Client;

namespace Terminal.Tests;

/// <summary>A localizer that answers every text with its key.</summary>
internal sealed class KeyLocalizer() : ClientLocalizer(null!)
{
    public override string Get(string key, params object[] arguments) => key;
}

/// <summary>An interface whose every call goes to one body.</summary>
public class Proxy<T> : DispatchProxy where T : class
{
    private Func<object?[], object?> _body = null!;

    public static T Create(Func<object?[], object?> body)
    {
        var proxy = Create<T, Proxy<T>>();
        ((Proxy<T>)(object)proxy)._body = body;
        return proxy;
    }

    protected override object? Invoke(MethodInfo? targetMethod, object?[]? args) => _body(args ?? []);
}
