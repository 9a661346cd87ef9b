using System.Security.Cryptography.X509Certificates;

namespace miteRen.Common.Models;

/// <summary>
/// A certificate held in memory with its display alias and whether it came from the server.
/// </summary>
public readonly record struct CertificateModel(X509Certificate2 Certificate, string Alias, bool IsServerCert);
