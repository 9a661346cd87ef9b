namespace miteRen.Common.Models;

/// <summary>
/// Whether a signing certificate is chosen (IsSet) and usable (IsValid), with its identity and expiry.
/// </summary>
public class CertificateValidityResponseModel
{
    public bool IsSet { get; set; }
    public bool IsValid { get; set; }
    public bool IsSetAndValid => IsSet && IsValid;
    public bool ServerCert { get; set; }
    public string CertificateId { get; set; } = string.Empty;
    public string CertificateAlias { get; set; } = string.Empty;
    public DateTime? ExpirationDate { get; set; }
    /// <summary>True when the certificate expires within the next 30 days.</summary>
    public bool WarnExpiration => ExpirationDate.HasValue && ExpirationDate.Value <= DateTime.Now.AddDays(30);
    public string ErrorMessage { get; set; } = string.Empty;
}
