// Test helpers shared by the test projects that link this file: interface doubles (Fake<T>, Proxy<T>, Empty),
// localizers that answer with the key, and the program's data paths under a temporary folder (TempPaths).
using System.Reflection;
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Infrastructure.Client.Services;

namespace TestHelpers;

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

/// <summary>An interface whose every call goes to one body.</summary>
public class Proxy<T> : DispatchProxy where T : class
{
    private Func<MethodInfo, object?[], object?> _body = null!;

    public static T Create(Func<object?[], object?> body) => Create((_, args) => body(args));

    public static T Create(Func<MethodInfo, object?[], object?> body)
    {
        var proxy = Create<T, Proxy<T>>();
        ((Proxy<T>)(object)proxy)._body = body;
        return proxy;
    }

    protected override object? Invoke(MethodInfo? targetMethod, object?[]? args) => _body(targetMethod!, args ?? []);
}

/// <summary>
/// An interface that answers each call with the handler's value, or, where it has none, empty: 0, false, null (with
/// newObjects a new, empty object where the type has a constructor without arguments); tasks complete with 0, false
/// or null.
/// </summary>
public class Empty : DispatchProxy
{
    private Func<MethodInfo, object?[]?, object?>? handler;
    private bool newObjects;

    public static T Of<T>(Func<MethodInfo, object?[]?, object?>? handler = null, bool newObjects = false) where T : class
    {
        var proxy = Create<T, Empty>();
        ((Empty)(object)proxy).handler = handler;
        ((Empty)(object)proxy).newObjects = newObjects;
        return proxy;
    }

    protected override object? Invoke(MethodInfo? method, object?[]? args)
    {
        var answer = handler?.Invoke(method!, args);
        if (answer != null) return answer;
        var type = method!.ReturnType;
        if (type == typeof(Task)) return Task.CompletedTask;
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
        {
            var inner = type.GetGenericArguments()[0];
            return typeof(Task).GetMethod(nameof(Task.FromResult))!.MakeGenericMethod(inner)
                .Invoke(null, [inner.IsValueType ? Activator.CreateInstance(inner) : null]);
        }
        if (type.IsValueType) return type == typeof(void) ? null : Activator.CreateInstance(type);
        return newObjects && type != typeof(string) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null
            ? Activator.CreateInstance(type) : null;
    }
}

/// <summary>The localizers with every text as its key.</summary>
public sealed class KeyCommonLocalizer() : CommonLocalizer(null!)
{
    public override string Get(string key, params object[] arguments) => key;
}

public sealed class KeyClientLocalizer() : ClientLocalizer(null!)
{
    public override string Get(string key, params object[] arguments) => key;
}

/// <summary>The program's app-data folder and database files under one (temporary) folder.</summary>
public sealed class TempPaths(string root) : PosAppDataStoragePathProviderBase
{
    public override void EnsureAppDataStoragePath() => Directory.CreateDirectory(root);
    public override string GetAppDataStoragePath() => root;
    public override string GetCodeTableDbFilePath() => Path.Combine(root, "codetable.db");
    public override string GetNewCodeTableDbFilePath() => Path.Combine(root, "codetable.new.db");
    public override string GetOldCodeTableDbFilePath() => Path.Combine(root, "codetable.old.db");
    public override string GetMainDBFilePath() => Path.Combine(root, "main.db");
}
