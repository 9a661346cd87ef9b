/*
 * The endpoints and code carried by a registration QR payload.
 */
namespace miteRen.Common.Models.RegistrationQR
{
    public class RegistrationQRModel
    {
        public List<string> Endpoints { get; set; } = [];

        public string RegistrationCode { get; set; } = string.Empty;
    }
}
