/*
 * Describes the certificate in use: whether it is a server certificate, and its alias or id.
 */
using miteRen.Core.Application.Client.Features.Certificate.Queries;

namespace miteRen.Core.Application.Client.Features.Certificate.DTOs;

public record CertificateInfoDto
{
    public bool IsServerCertificate { get; set; }
    public string AliasOrId { get; set; } = string.Empty;
}
