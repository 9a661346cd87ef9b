/*
 * Reports whether a certificate is valid, its expiration date if known, and a message.
 */
namespace miteRen.Core.Application.Client.Features.Certificate.DTOs;

public class CertificateValidityDto
{
    public bool IsValid { get; set; }
    public DateTime? ExpirationDate { get; set; }
    public string Message { get; set; } = string.Empty;
}
