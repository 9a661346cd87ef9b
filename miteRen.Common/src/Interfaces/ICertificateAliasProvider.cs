using miteRen.Common.DTOs;

namespace miteRen.Common.Interfaces;

/// <summary>
/// Defines a contract for retrieving certificate aliases based on the device or user.
/// </summary>
public interface ICertificateAliasProvider
{
    /// <summary>
    /// Gets the alias of the selected certificate.
    /// </summary>
    /// <returns></returns>
    string GetFURSCertificateAlias();

    /// <summary>
    /// reads the status of the system parameter [UsingServerCertificate];
    /// </summary>
    /// <returns></returns>
    bool UsingServerCertificate();

    /// <summary>
    /// Presumably used when UsingServerCertificate returns true, instead of the local alias.
    /// </summary>
    Task<FURSCertificateDto> GetServerCertificate();
}
