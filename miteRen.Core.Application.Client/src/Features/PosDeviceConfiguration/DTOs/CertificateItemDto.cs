/*
 * Links a certificate alias to one company, business premise and electronic device; every field
 * defaults to an empty string.
 */
namespace miteRen.Core.Application.Client.Features.PosDeviceConfiguration.DTOs;

public class CertificateItemDto
{
    /// <summary>
    /// Company A, premise B and device C give the key A_B_C.
    /// </summary>
    public string Id => $"{CompanyID}_{BusinessPremiseID}_{ElectronicDeviceID}";
    public string CompanyID { get; set; } = string.Empty;
    public string BusinessPremiseID { get; set; } = string.Empty;
    public string ElectronicDeviceID { get; set; } = string.Empty;
    public string CertificateAliasID { get; set; } = string.Empty;

    public CertificateItemDto()
    {
    }
}
