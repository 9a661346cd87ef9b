/*
 * Carries a partial update of a device's settings, where a null property means leave that setting
 * unchanged. ApplyTo copies each non-null value onto a DeviceParameterModel in place. It handles
 * the branch office id and the branch office object together, so that the target's id and object
 * stay consistent.
 */
using miteRen.Common.DTOs.BranchOffice;
using miteRen.Common.Enumerations;
using miteRen.Common.Models;

namespace miteRen.Common.DTOs.PosDevice;

public class DeviceSettingsUpdateDto
{
    public PosInputMode? InputMode { get; set; }
    public bool? LogoutAfterIssuing { get; set; }
    public LoginFocusMode? LoginFocusMode { get; set; }
    public bool? UseOnlyMobileRegisterItems { get; set; }
    public bool? PromptForItemSelectionDetails { get; set; }
    public bool? EnableDeliveryNoteShop { get; set; }
    public InvoiceOutputType? DefaultInvoiceOutput { get; set; }
    public string? WarehouseCode { get; set; }
    public string? WarehouseName { get; set; }
    public string? DefaultPriceSegment { get; set; }
    public string? BranchOfficeId { get; set; }
    public BranchOfficeDto? BranchOffice { get; set; }

    public void ApplyTo(DeviceParameterModel target)
    {
        // Fails before any field is touched, so a null target never receives a partial update.
        ArgumentNullException.ThrowIfNull(target);

        // With ?? a null value keeps the target's current setting, so nothing can be cleared to
        // null this way. An empty string is not null, so sending "" does overwrite a string
        // setting.
        target.InputMode = InputMode ?? target.InputMode;
        target.LogoutAfterIssuing = LogoutAfterIssuing ?? target.LogoutAfterIssuing;
        target.LoginFocusMode = LoginFocusMode ?? target.LoginFocusMode;
        target.UseOnlyMobileRegisterItems = UseOnlyMobileRegisterItems ?? target.UseOnlyMobileRegisterItems;
        target.PromptForItemSelectionDetails = PromptForItemSelectionDetails ?? target.PromptForItemSelectionDetails;
        target.EnableDeliveryNoteShop = EnableDeliveryNoteShop ?? target.EnableDeliveryNoteShop;
        target.DefaultInvoiceOutput = DefaultInvoiceOutput ?? target.DefaultInvoiceOutput;
        target.WarehouseCode = WarehouseCode ?? target.WarehouseCode;
        target.WarehouseName = WarehouseName ?? target.WarehouseName;
        target.DefaultPriceSegment = DefaultPriceSegment ?? target.DefaultPriceSegment;

        // When both are present, BranchOfficeId decides which office applies, not BranchOffice.Id.
        if (BranchOfficeId is not null)
        {
            target.BranchOfficeId = BranchOfficeId;

            // An empty id clears the office: the target gets the empty id and its object is set to
            // null.
            if (string.IsNullOrEmpty(BranchOfficeId))
            {
                target.BranchOffice = null;
            }
            else if (BranchOffice is not null)
            {
                // This overwrites the Id on this update's own BranchOffice, and the target then
                // holds that same instance.
                BranchOffice.Id = BranchOfficeId;
                target.BranchOffice = BranchOffice;
            }
            else if (!string.Equals(target.BranchOffice?.Id, BranchOfficeId, StringComparison.Ordinal))
            {
                // With no object supplied, an office already on the target with the same id
                // (ordinal compare) is kept. For example, target office "A" stays when the id is
                // "A", but for id "B" it is replaced by a bare object holding only Id "B".
                target.BranchOffice = new BranchOfficeDto { Id = BranchOfficeId };
            }
        }
        else if (BranchOffice is not null)
        {
            // With only an object supplied, the target takes that object and copies its Id into
            // BranchOfficeId.
            target.BranchOffice = BranchOffice;
            target.BranchOfficeId = BranchOffice.Id;
        }
    }
}
