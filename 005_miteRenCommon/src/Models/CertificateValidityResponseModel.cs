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
    public string ErrorMessage { get; set; } = string.Empty;
}
