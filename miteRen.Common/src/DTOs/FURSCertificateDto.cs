/*
 * Holds a certificate and its password as Base64 text and decodes each to bytes whenever it is
 * read. The decoded forms are left out of JSON, so only the text forms are written.
 */
namespace miteRen.Common.DTOs;

using System.Text.Json.Serialization;
using XmlSerializer = System.Xml.Serialization.XmlSerializer;

/// <summary>
/// DTO for FURS certificate
/// </summary>
public class FURSCertificateDto
{
    private string _cert = string.Empty;
    private string _pass = string.Empty;

    public string Cert
    {
        get => _cert;
        // A null assignment becomes an empty string, so Cert and Pass are never null.
        set => _cert = value ?? string.Empty;
    }

    public string Pass
    {
        get => _pass;
        set => _pass = value ?? string.Empty;
    }

    [JsonIgnore]
    public byte[] CertData
    {
        get
        {
            // Empty text gives an empty array without decoding. Text that is not valid Base64
            // makes Convert.FromBase64String throw on every read.
            return string.IsNullOrEmpty(Cert)
                ? []
                : Convert.FromBase64String(Cert);
        }
    }
    [JsonIgnore]
    public byte[] PassData
    {
        get
        {
            return string.IsNullOrEmpty(Pass)
                ? []
                : Convert.FromBase64String(Pass);
        }
    }
}
