/*
 * Device registration reply returned by the register, fix and lookup handlers. Status may be null
 * and ExpirationTime is optional. Every string field defaults to empty, and
 * IsCertificatePasswordEncrypted defaults to true, so an instance that is not set otherwise
 * reports an encrypted password.
 */
namespace miteRen.Core.Application.Client.Features.RPC.Auth.DTOs;

public class RegisterDeviceDto
{
    public StatusDto Status { get; set; }
    public DateTime? ExpirationTime { get; set; }
    public string CompanyID { get; set; } = string.Empty;
    public string CompanyVAT { get; set; } = string.Empty;
    public string BusinessPremiseID { get; set; } = string.Empty;
    public string ElectronicDeviceID { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string CompanyName { get; set; } = string.Empty;
    public string WarehouseCode { get; set; } = string.Empty;
    public string WarehouseName { get; set; } = string.Empty;
    public bool IsCertificatePasswordEncrypted { get; set; } = true;
    public string RegisterId { get; set; } = string.Empty;
    public string DefaultPriceSegment { get; set; } = string.Empty;
    public string BranchOffice { get; set; } = string.Empty;
}
