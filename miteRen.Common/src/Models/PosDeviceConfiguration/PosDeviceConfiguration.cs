/*
 * Local device configuration: the registered POS items plus window, logging, timing and
 * customer-display settings. Exist, AddRegisteredItem and ReplaceRegisteredItem are the operations
 * on RegisteredItems; none of them checks for duplicate entries. Each item is identified by a
 * composite Id built from its company, premise and device IDs. An item's license-blocked date is
 * stored encrypted and is decrypted on every read of DecryptedLicenseBlockedDate.
 */
using miteRen.Common.Enumerations;
using miteRen.Common.Helpers;

namespace miteRen.Common.Models.PosDeviceConfiguration
{
    public class PosDeviceConfiguration
    {
        public List<PosDeviceConfigurationItem> RegisteredItems { get; set; } = [];

        public WindowConfiguration WindowConfiguration { get; set; } = new();

        public int ArchiveLogAfterDays { get; set; } = 30;

        public int HotKeyThrottle { get; set; } = 300;

        public string? LastUrl { get; set; }

        public LogType? LoggingLevel { get; set; }

        public ItemCopyDocumentType? DocumentType { get; set; }

        public int PosTerminalResponseDelay { get; set; }

        public CustomerDisplayMonitorConfiguration CustomerDisplayMonitor { get; set; } = new();

        public Task<bool> Exist(Func<PosDeviceConfigurationItem, bool> filter)
        {
            // The predicate is evaluated synchronously, and the answer is wrapped in an already
            // completed task.
            return Task.FromResult(RegisteredItems.Where(filter).Any());
        }

        public void AddRegisteredItem(Action<PosDeviceConfigurationItem>? itemSetup)
        {
            var newItem = new PosDeviceConfigurationItem();

            // A null callback adds an item with only its default values.
            itemSetup?.Invoke(newItem);

            RegisteredItems.Add(newItem);
        }

        public void AddRegisteredItem(PosDeviceConfigurationItem item)
        {
            RegisteredItems.Add(item);
        }

        public void ReplaceRegisteredItem(PosDeviceConfigurationItem item, Func<PosDeviceConfigurationItem, bool> filter)
        {
            // Only the first match is replaced. The replacement is appended at the end of the
            // list, so it does not keep the old position, and nothing happens when no item
            // matches.
            var itemToReplace = RegisteredItems.FirstOrDefault(filter);
            if (itemToReplace != null)
            {
                RegisteredItems.Remove(itemToReplace);
                RegisteredItems.Add(item);
            }
        }
    }

    public sealed class CustomerDisplayMonitorConfiguration
    {
        public string? MonitorId { get; set; }

        public string? MonitorName { get; set; }
    }

    public class PosDeviceConfigurationItem
    {
        public string Id 
        { 
            get
            {
                // The three IDs are joined with underscores: CompanyID "12", BusinessPremiseID
                // "P1" and ElectronicDeviceID "D3" give "12_P1_D3".
                return $"{this.CompanyID}_{this.BusinessPremiseID}_{this.ElectronicDeviceID}";
            }
        }

        public string ServerId { get; set; } = string.Empty;

        public string? Url { get; set; }

        public string CompanyName { get; set; } = string.Empty;

        public string CompanyID { get; set; } = string.Empty;

        public string BusinessPremiseID { get; set; } = string.Empty;

        public string ElectronicDeviceID { get; set; } = string.Empty;

        public string CertificateAliasID { get; set; } = string.Empty;

        /// <summary>
        /// Defaults to true.
        /// </summary>
        public bool IsCertificatePasswordEncrypted { get; set; } = true;

        public string PosDeviceName { get; set; } = string.Empty;

        public string VATNumber { get; set; } = string.Empty;

        public bool UsesServerCertificate { get; set; }

        public string LicenseBlockedDate { get; set; } = string.Empty;

        /// <summary>
        /// Excluded from JSON and recomputed on each read. A null stored value or any exception
        /// gives MinValue. Text that does not parse as a long gives null. Otherwise the text is
        /// read as a tick count, so "0" also yields DateTime.MinValue, and ticks out of range throw
        /// and are caught, returning MinValue.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        public DateTime? DecryptedLicenseBlockedDate 
        { 
            get
            {
                if (this.LicenseBlockedDate == null) return DateTime.MinValue;

                try
                {
                    var decr = EncryptionHelper.DecryptText(this.LicenseBlockedDate, EncryptionHelper.CommonKeyPhrase());
                    var decrValid = long.TryParse(decr, out var decrLong);
                    if (!decrValid)
                        return null;

                    return new DateTime(decrLong);
                }
                catch 
                { 
                    // Return MinValue on decryption error
                    return DateTime.MinValue;
                }
            }
        }

        public DateTime? LicenseCheckDate { get; set; }

        public string RegisterId { get; set; } = string.Empty;

        public string DefaultPriceSegment { get; set; } = string.Empty;

        public bool HasWarehouses { get; set; }

        public DateTime LastRegisterSyncTime { get; set; }
    }

    public class WindowConfiguration
    {
        /// <summary>
        /// Default window state is "Restored" at 1904 by 990 with kiosk mode on.
        /// </summary>
        public string State { get; set; } = "Restored";

        public bool Fullscreen { get; set; }

        public bool KioskEnabled { get; set; } = true;

        public double Width { get; set; } = 1904;

        public double Height { get; set; } = 990;

        public double AnchorX { get; set; }

        public double AnchorY { get; set; }
    }
}
