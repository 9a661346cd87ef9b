/*
 * Models the stored client configuration: a list of registered device entries plus logging,
 * document type, window layout and timing settings. The async list helpers finish synchronously
 * and change that one list in place. Each entry builds its own key from its company, premise and
 * device ids, and can decrypt its stored license block date on demand.
 */
using miteRen.Common.Constants;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.BranchOffice;
using miteRen.Common.Enumerations;
using miteRen.Common.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Features.PosDeviceConfiguration.DTOs;

public class PosDeviceConfigurationDto
{
    public string? LastUrl { get; set; }
    /// <summary>
    /// Starts empty rather than null, so Exist and the add and replace helpers work on a fresh
    /// instance.
    /// </summary>
    public List<PosDeviceConfigurationItemDto> RegisteredItems { get; set; } = new();
    public LogType? LoggingLevel { get; set; }
    public ItemCopyDocumentType? DocumentType { get; set; }
    public WindowConfigurationDto WindowConfiguration { get; set; } = new();
    public int HotKeyThrottle { get; set; } = 300;
    public int PosTerminalResponseDelay { get; set; } = 0;

     public Task<bool> Exist(Func<PosDeviceConfigurationItemDto, bool> filter)
    {
        // Where plus Any gives true once one entry matches; an empty list gives false.
        return Task.FromResult(RegisteredItems.Where(filter).Any());
    }
    public async Task AddRegisteredItem(Action<PosDeviceConfigurationItemDto> itemSetup)
    {
        var item = new PosDeviceConfigurationItemDto();
        // A null setup action is skipped, so an entry with default values is still added.
        itemSetup?.Invoke(item);
        RegisteredItems.Add(item);
        await Task.CompletedTask;
    }
    public async Task AddRegisteredItem(PosDeviceConfigurationItemDto item)
    {
        // Adds without checking for an entry with the same Id; Exist can be called first.
        RegisteredItems.Add(item);
        await Task.CompletedTask;
    }
    public async Task ReplaceRegisteredItem(PosDeviceConfigurationItemDto item, Func<PosDeviceConfigurationItemDto, bool> filter)
    {
        // Only the first match is replaced, and the new item goes to the end of the list, not the
        // old position; when nothing matches, the item is not added at all.
        var existing = RegisteredItems.Where(filter).FirstOrDefault();
        if(existing != null)
        {
            RegisteredItems.Remove(existing);
            RegisteredItems.Add(item);
            await Task.CompletedTask;
        }
    }
}

public class PosDeviceConfigurationItemDto
{
    /// <summary>
    /// Built from three ids, e.g. C1, P2 and D3 give C1_P2_D3; it has no setter, so it always
    /// follows those fields.
    /// </summary>
    public string Id => $"{CompanyID}_{BusinessPremiseID}_{ElectronicDeviceID}";
    public string ServerId { get; set; } = string.Empty;
    public string CompanyName { get; set; } = string.Empty;
    public string CompanyID { get; set; } = string.Empty;
    public string BusinessPremiseID { get; set; } = string.Empty;
    public string ElectronicDeviceID { get; set; } = string.Empty;
    public string CertificateAliasID { get; set; } = string.Empty;
    public bool IsCertificatePasswordEncrypted { get; set; } = true;
    public string PosDeviceName { get; set; } = string.Empty;
    public string VATNumber { get; set; } = string.Empty;
    public bool UsesServerCertificate { get; set; } = false;
    public string LicenseBlockedDate { get; set; } = string.Empty;
    public string WarehouseCode { get; set; } = string.Empty;
    public string WarehouseName { get; set; } = string.Empty;
    public string RegisterId { get; set; } = string.Empty;
    public string DefaultPriceSegment { get; set; } = string.Empty;
    public string? Url { get; set; }

    public DateTime? LicenseCheckDate { get; set; }
    public bool HasWarehouses { get; set; }
    public BranchOfficeDto? BranchOffice { get; set; }

    /// <summary>
    /// Kept out of JSON, so only the encrypted LicenseBlockedDate string is written.
    /// </summary>
    [JsonIgnore]
    public DateTime? DecryptedLicenseBlockedDate {
        get
        {
            try
            {
                // Decrypts the stored text with the shared key phrase and reads it as a tick
                // count: a parsed long gives that DateTime, non-numeric text gives null, and any
                // exception, including ticks outside DateTime's range, gives DateTime.MinValue.
                var decryptedDate = EncryptionHelper.DecryptText(LicenseBlockedDate, EncryptionHelper.CommonKeyPhrase(), null);
                if (long.TryParse(decryptedDate, out var ticks))
                {
                    return new DateTime(ticks);
                }
                return null;
            }
            catch (Exception e)
            {
                return DateTime.MinValue;
            }
        }
    
    }
    public DateTime LastRegisterSyncTime { get; set; }
}




public class WindowConfigurationDto
{
    /// <summary>
    /// A new window starts restored at 0,0 with a 1904 by 990 size.
    /// </summary>
    public string State { get; set; } = "Restored";
    public bool KioskEnabled { get; set; } = false;
    public bool Fullscreen { get; set; } = false;
    public double AnchorX { get; set; } = 0;
    public double AnchorY { get; set; } = 0;
    public double Width { get; set; } = 1904;
    public double Height { get; set; } = 990;

}
