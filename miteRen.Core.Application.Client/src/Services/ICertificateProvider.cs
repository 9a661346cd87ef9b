/*
 * Supplies the FURS certificate as an alias, an ID, a loaded X509 object or an optional DTO. Get
 * and UpdateCertificate assume an encrypted password by default.
 */
using miteRen.Common.DTOs;
using System.Security.Cryptography.X509Certificates;

namespace miteRen.Core.Application.Client.Services;
public interface ICertificateProvider
{
    Task<string> GetFURSCertificateAlias();
    Task<string> GetFURSCertificateID();
    Task<X509Certificate2> Get(bool IsPasswordEncrypted = true);
    Task<FURSCertificateDto?> GetCertFromParams();
    Task UpdateCertificate(bool IsPasswordEncrypted = true);
}
