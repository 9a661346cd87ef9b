/*
 * Contract with two async calls: picking a certificate and checking whether one is set and valid.
 */
using miteRen.Common.Models;
using miteRen.Device.Common.Model.Certificate;

namespace miteRen.Device.Common.Interfaces
{
    public interface ICertificateSelectionService
    {
        Task<PosCertificateItem> SelectCertificate();
        Task<CertificateValidityResponseModel> IsCertificateSetAndValid();
    }
}
