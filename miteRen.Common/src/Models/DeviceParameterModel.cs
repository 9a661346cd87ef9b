/*
 * Holds per-device settings: input, login-focus and invoice-output modes as enums, flags, and
 * warehouse and price segment strings that start empty.
 */
using miteRen.Common.DTOs.BranchOffice;
using miteRen.Common.Enumerations;

namespace miteRen.Common.Models
{
    public class DeviceParameterModel
    {
        public PosInputMode InputMode { get; set; }

        public bool LogoutAfterIssuing { get; set; }

        public LoginFocusMode LoginFocusMode { get; set; }

        public bool UseOnlyMobileRegisterItems { get; set; } = false;

        public bool PromptForItemSelectionDetails { get; set; }

        public InvoiceOutputType DefaultInvoiceOutput { get; set; }

        public string WarehouseCode { get; set; } = string.Empty;

        public string WarehouseName { get; set; } = string.Empty;

        public string DefaultPriceSegment { get; set; } = string.Empty;

        /// <summary>
        /// BranchOfficeId and the optional BranchOffice DTO are independent properties; nothing
        /// here keeps the id and the DTO in step.
        /// </summary>
        public string BranchOfficeId { get; set; } = string.Empty;

        public BranchOfficeDto? BranchOffice { get; set; } = null;

        public bool EnableDeliveryNoteShop { get; set; } = true;

        
    }
}
