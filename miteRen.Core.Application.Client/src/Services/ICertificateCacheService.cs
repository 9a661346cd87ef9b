/*
 * Contract for a cached certificate: read it back, store it with or without an alias, and be
 * notified when it expires.
 */
using miteRen.Common.Models;

namespace miteRen.Core.Application.Client.Services;

using System.Security.Cryptography.X509Certificates;

public interface ICertificateCacheService
{
    CertificateModel? GetCertificate();
    void SetCertificate(X509Certificate2 certificate, string alias, bool isServerCert);
    void SetCertificate(X509Certificate2 certificate, bool isServerCert);
    event Action? CertificateExpired;
}
