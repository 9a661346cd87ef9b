extern alias backend;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using BackendServer = backend::Backend.BackendServer;

namespace StandIns;

/// <summary>
/// Makes one stand-in certificate trusted for this test process: OpenSSL reads SSL_CERT_FILE from the native
/// environment when .NET first loads the trusted roots, so it is set there before any TLS use. (Adding the
/// certificate to the current user's Root store did not make it trusted here.)
/// </summary>
internal static class StandInTrust
{
    public static readonly string Directory = Path.Combine(Path.GetTempPath(), "tests-trust-" + Environment.ProcessId);

    [DllImport("libc")]
    private static extern int setenv(string name, string value, int overwrite);

    [ModuleInitializer]
    internal static void Trust()
    {
        BackendServer.LoadOrCreateCertificate(Directory);
        setenv("SSL_CERT_FILE", Path.Combine(Directory, "backend.crt"), 1);
        AppDomain.CurrentDomain.ProcessExit += (_, _) => System.IO.Directory.Delete(Directory, true);
    }
}
