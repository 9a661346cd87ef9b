using System.Security.Cryptography.X509Certificates;

namespace miteRen.Common.Models;

/// <summary>
/// The certificate in use, the alias it was chosen by, and whether it is kept on the server.
/// </summary>
public readonly record struct CertificateModel(X509Certificate2 Certificate, string Alias, bool IsServerCert);
