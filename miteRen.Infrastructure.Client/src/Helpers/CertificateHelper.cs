using System.Security.Cryptography.X509Certificates;
using System.Text;
using miteRen.Common.DTOs;
using miteRen.Common.Helpers;

namespace miteRen.Infrastructure.Client.Helpers;

/// <summary>
/// Password and display name of the FURS certificate held in a FURSCertificateDto.
/// </summary>
public static class CertificateHelper
{
    /// <summary>
    /// The password travels Base64-encoded; when isPasswordEncrypted is set it was encrypted with
    /// EncryptionHelper under the common key phrase and is decrypted the same way.
    /// </summary>
    public static string GetPass(FURSCertificateDto certificate, bool isPasswordEncrypted)
    {
        if (isPasswordEncrypted)
        {
            return EncryptionHelper.DecryptText(certificate.Pass, EncryptionHelper.CommonKeyPhrase());
        }

        return Encoding.UTF8.GetString(certificate.PassData);
    }

    /// <summary>
    /// Name shown for a certificate without a friendly name: the subject's simple name.
    /// </summary>
    public static string GetCertificateName(X509Certificate2 certificate)
    {
        return certificate.GetNameInfo(X509NameType.SimpleName, false);
    }
}
