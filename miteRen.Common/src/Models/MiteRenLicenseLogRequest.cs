/*
 * Carries an active flag, a tax number and a FURS number; both strings start empty.
 */
namespace miteRen.Common.Models
{
    public class MiteRenLicenseLogRequest
    {
        public bool Active { get; set; }
        public string TaxNumber { get; set; } = string.Empty;
        public string FursNumber { get; set; } = string.Empty;
    }
}
