/*
 * Signs and parses strings with a certificate chosen in three ways: by alias, by an
 * X509Certificate2 instance, or by a cert string plus password. SignZOI methods return a string,
 * while the other Sign and Parse methods return raw bytes. The alias and cert-plus-password forms
 * each come in CertificateHash and SHA256 variants.
 */
using System.Security.Cryptography.X509Certificates;

namespace miteRen.Common.Interfaces;

public interface ISignatureService
{ 
    /// <summary>
    /// The parameter name CertifikateAlias keeps this spelling, so any named arguments must use it
    /// exactly as written.
    /// </summary>
    Task<string> SignZOIWithCertificateHash(string CertifikateAlias, string StringToSign);

    Task<string> SignZOIWithSHA256(string CertifikateAlias, string StringToSign);

    Task<string> SignZOIWithCertificate(X509Certificate2 certificate2, string StringToSign);

    Task<byte[]> SignWithCertificate(X509Certificate2 certificate2, string StringToSign);

    Task<byte[]> SignWithCertificateHash(string CertifikateAlias, string StringToSign);

    Task<byte[]> SignWithSHA256(string CertifikateAlias, string StringToSign);

    Task<byte[]> ParseWithCertificate(X509Certificate2 certificate2, string StringToParse);

    Task<byte[]> ParseWithCertificateHash(string CertifikateAlias, string StringToParse);

    Task<byte[]> ParseWithSHA256(string CertifikateAlias, string StringToParse);

    /// <summary>
    /// These overloads differ from the alias ones only by the extra pass parameter, so the argument
    /// count decides which overload is called.
    /// </summary>
    Task<string> SignZOIWithCertificateHash(string cert, string pass, string StringToSign);

    Task<string> SignZOIWithSHA256(string cert, string pass, string StringToSign);

    Task<byte[]> SignWithCertificateHash(string cert, string pass, string StringToSign);

    Task<byte[]> SignWithSHA256(string cert, string pass, string StringToSign);
    Task<byte[]> ParseWithCertificateHash(string cert, string pass, string StringToParse);
    Task<byte[]> ParseWithSHA256(string cert, string pass, string StringToParse);
}
