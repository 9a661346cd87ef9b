// Test helpers shared by the test projects that link this file: interface doubles (Fake<T>, Proxy<T>) and
// the program's data paths under a temporary folder (TempPaths).
using System.Reflection;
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
