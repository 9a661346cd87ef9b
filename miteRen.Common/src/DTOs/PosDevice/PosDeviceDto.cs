using miteRen.Common.DTOs.BranchOffice;
using miteRen.Common.Enumerations;
using miteRen.Common.Utils;

namespace miteRen.Common.DTOs.PosDevice;

/// <summary>
/// POS device
/// </summary>
public class PosDeviceDto
{
    /// <summary>
    /// GUID
    /// </summary>
    public string Id { get; set; } = string.Empty;

    /// <summary>
    /// POS device name
    /// </summary>
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// Poslovni prostor
    /// u formatu XXXXYY-WW-ZZZ
    /// </summary>
    public string BusinessPremiseID { get; set; } = string.Empty;

    /// <summary>
    /// Elektronička naplatna uređaja
    /// 1 - N
    /// </summary>
    public string ElectronicDeviceID { get; set; } = string.Empty;

    /// <summary>
    /// Backend (Core.Api) -> ID servera u bazi koji je spojen s ovim uređajem
    /// </summary>
    public string ServerId { get; set; } = string.Empty;

    /// <summary>
    /// ID trenutno prijavljenog korisnika
    /// </summary>
    public string Logged { get; set; } = string.Empty;

    /// <summary>
    /// ID skladišta (nema više FK iz uređaja), 
    /// za filtriranje artikala i izvještaja po skladištu
    /// </summary>
    public string WarehouseCode { get; set; } = string.Empty;
    public string WarehouseName { get; set; } = string.Empty;

    /// <summary>
    /// Backend (Core.Api) -> GUID
    /// ID kompanije na back endu
    /// </summary>
    public string BackendCompanyId { get; set; } = string.Empty;

    /// <summary>
    /// Defaults to true, so a new device treats its stored certificate password as encrypted unless
    /// told otherwise.
    /// </summary>
    public bool IsCertificatePasswordEncrypted { get; set; } = true;


    /// <summary>
    /// Every new instance gets a fresh UUID and starts active; deserialization overwrites both if
    /// the payload carries them.
    /// </summary>
    public PosDeviceDto()
    {
        Id = GuidHelper.GetUUID();
        Active = true;
    }

    /// <summary>
    /// UserId u aspnetusers tablici na backu
    /// </summary>
    public string? ClientId { get; set; }

    public bool Active { get; set; }

    public DateTime? InvoiceLastSyncTime { get; set; }
    public DateTime? SettingsLastSyncTime { get; set; }
    public DateTime? ClientIdRegistration { get; set; }

    public CompanyDto? Company { get; set; }

    public DateTime? RegisterStartDate { get; set; }

    public string RegisterId { get; set; } = string.Empty;
    public string RegisterName { get; set; } = string.Empty;
    public string DefaultPriceSegment { get; set; } = string.Empty;
    public string DefaultPriceSegmentName { get; set; } = string.Empty;

    public string CostCenterId { get; set; } = string.Empty;
    public CostCenterDto? CostCenter { get; set; }

    /// <summary>
    /// Poslovnica uređaja
    /// </summary>
    public string BranchOfficeId { get; set; } = string.Empty;
    public BranchOfficeDto? BranchOffice { get; set; }

    /// <summary>
    /// FURS broj uređaja
    /// </summary>
    public string FURSNumber
    {
        // Computed on each read and never stored; for example premise "PP1" and device "2" give
        // "PP1-2", and empty parts still leave the dash.
        get { return BusinessPremiseID + "-" + ElectronicDeviceID; }
    }

    /// <summary>
    /// QR code data
    /// </summary>
    public string QRData { get; set; }

    /// <summary>
    /// Not initialized, so it holds the enum's zero value until set.
    /// </summary>
    public Platform Platform { get; set; }
}
