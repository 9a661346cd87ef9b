using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using miteRen.Common.Interfaces;
using miteRen.Device.Common.Helpers;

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

static class Fakes
{
    /// <summary>
    /// The registered ISignatureService (SignatureServiceWindows) is missing from the first commit;
    /// this one passes the certificate calls to the program's SignatureHelper (003).
    /// </summary>
    public static ISignatureService Signature() => Fake<ISignatureService>.With(new()
    {
        ["SignWithCertificate"] = a => SignatureHelper.SignWithCertificate((X509Certificate2)a[0]!, (string)a[1]!),
        ["SignZOIWithCertificate"] = a => SignatureHelper.SignWithCertificateDecoded((X509Certificate2)a[0]!, (string)a[1]!, zoi: true),
        ["ParseWithCertificate"] = a => SignatureHelper.ParseWithCertificate((X509Certificate2)a[0]!, (string)a[1]!),
    });
}
