namespace miteRen.Common.Models;

/// <summary>
/// Whether a fiscal certificate is chosen and valid; IsSetAndValid is what the wizard steps check.
/// </summary>
public class CertificateValidityResponseModel
{
    public bool IsSet { get; set; }
    public bool IsValid { get; set; }
    public bool IsSetAndValid => IsSet && IsValid;
    public bool ServerCert { get; set; }
    public string CertificateAlias { get; set; } = string.Empty;
    public string ErrorMessage { get; set; } = string.Empty;
}
