/*
 * Adds the X509Certificate2 itself to the PosCertificateItem data.
 */
using System.Security.Cryptography.X509Certificates;
using miteRen.Device.Common.Model.Certificate;

namespace miteRen.Device.Windows;

public class WindowsPosCertificateItem : PosCertificateItem
{
    public X509Certificate2 Cert { get; set; }
}
