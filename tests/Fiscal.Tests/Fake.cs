using System.Reflection;

namespace Fiscal.Tests;

/// <summary>In-memory fake of an interface: only the members given a body answer, any other call throws.</summary>
public class Fake<T> : DispatchProxy where T : class
{
    private Dictionary<string, Func<object?[], object?>> bodies = [];

    public static T With(Dictionary<string, Func<object?[], object?>> bodies)
    {
        var proxy = Create<T, Fake<T>>();
        ((Fake<T>)(object)proxy).bodies = bodies;
        return proxy;
    }

    protected override object? Invoke(MethodInfo? targetMethod, object?[]? args)
        => bodies.TryGetValue(targetMethod!.Name, out var body)
            ? body(args ?? [])
            : throw new NotSupportedException($"{typeof(T).Name}.{targetMethod.Name} is not faked");
}
