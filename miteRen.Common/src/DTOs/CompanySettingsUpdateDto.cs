/*
 * Carries a partial update of company settings and copies it onto an AdminParamModel through
 * ApplyTo. Every property is nullable: null means the target's value is left as it is, and any
 * other value replaces it. Nested report defaults travel in a ReportSettingsUpdateDto and are
 * applied the same way to the target's ReportParamModel. A caller sets only the members it wants
 * changed.
 */
namespace miteRen.Common.DTOs;

using System;
using miteRen.Common.Enumerations;
using miteRen.Common.Models;

public class CompanySettingsUpdateDto
{
    public string? DefaultButtonSchema { get; set; }
    public bool? AskDraftName { get; set; }
    public bool? ShowPricelistChooser { get; set; }
    public string? SMTPServer { get; set; }
    public int? SMTPPort { get; set; }
    public string? Username { get; set; }
    public string? SenderName { get; set; }
    public int? AuthType { get; set; }
    public int? EmailProvider { get; set; }
    public string? Password { get; set; }
    public string? RefreshToken { get; set; }
    public string? VMSIDToken { get; set; }
    public bool? UseSSL { get; set; }
    public string? EmailSignature { get; set; }
    public bool? AllowSavingPartnersWithoutCodeTable { get; set; }
    public string? FinishRegisterEmailAddress { get; set; }
    public bool? AskPrintCopyReason { get; set; }
    public bool? ShowRegisterTextBeforeName { get; set; }
    public bool? AllowSynchronizationCancellation { get; set; }
    public bool? ShowName2OnTiles { get; set; }
    public bool? AllowViewEditing { get; set; }
    public string? DefaultCompanyView { get; set; }
    public bool? EnableInlineItemInsert { get; set; }
    public bool? RemoveItemSearchFocusOnEnter { get; set; }
    public bool? SerialNumberMandatory { get; set; }
    public bool? LegalPersonMandatoryWhenSerialNumberEntered { get; set; }
    public bool? DisableAutomaticPaymentFinish { get; set; }
    public bool? NegativeQuantityControl { get; set; }
    public ReportSettingsUpdateDto? DefaultReports { get; set; }

    /// <summary>
    /// Copies each non-null member onto target. Because ?? falls back to the target's current
    /// value, a setting cannot be reset to null here, while an empty string is not null and does
    /// overwrite. For example, a null SMTPPort keeps a target port of 25, and SMTPPort 465 replaces
    /// it.
    /// </summary>
    public void ApplyTo(AdminParamModel target)
    {
        // Throws before any assignment, so a null target is left with nothing partly applied.
        ArgumentNullException.ThrowIfNull(target);

        target.DefaultButtonSchema = DefaultButtonSchema ?? target.DefaultButtonSchema;
        target.AskDraftName = AskDraftName ?? target.AskDraftName;
        target.ShowPricelistChooser = ShowPricelistChooser ?? target.ShowPricelistChooser;
        target.SMTPServer = SMTPServer ?? target.SMTPServer;
        target.SMTPPort = SMTPPort ?? target.SMTPPort;
        target.Username = Username ?? target.Username;
        target.SenderName = SenderName ?? target.SenderName;
        target.AuthType = AuthType ?? target.AuthType;
        target.EmailProvider = EmailProvider ?? target.EmailProvider;
        // The password and the tokens follow the same rule: a null value keeps the stored value
        // rather than erasing it.
        target.Password = Password ?? target.Password;
        target.RefreshToken = RefreshToken ?? target.RefreshToken;
        target.VMSIDToken = VMSIDToken ?? target.VMSIDToken;
        target.UseSSL = UseSSL ?? target.UseSSL;
        target.EmailSignature = EmailSignature ?? target.EmailSignature;
        target.AllowSavingPartnersWithoutCodeTable = AllowSavingPartnersWithoutCodeTable ?? target.AllowSavingPartnersWithoutCodeTable;
        target.FinishRegisterEmailAddress = FinishRegisterEmailAddress ?? target.FinishRegisterEmailAddress;
        target.AskPrintCopyReason = AskPrintCopyReason ?? target.AskPrintCopyReason;
        target.ShowRegisterTextBeforeName = ShowRegisterTextBeforeName ?? target.ShowRegisterTextBeforeName;

        // The nested model is touched only when report defaults are sent; otherwise
        // target.DefaultReports stays as it was, even if it is null.
        if (DefaultReports is not null)
        {
            // Creates the nested model when it is missing, so the ApplyTo call below gets a
            // non-null target and does not throw.
            target.DefaultReports ??= new ReportParamModel();
            DefaultReports.ApplyTo(target.DefaultReports);
        }

        target.AllowSynchronizationCancellation = AllowSynchronizationCancellation ?? target.AllowSynchronizationCancellation;
        target.ShowName2OnTiles = ShowName2OnTiles ?? target.ShowName2OnTiles;
        target.AllowViewEditing = AllowViewEditing ?? target.AllowViewEditing;
        target.DefaultCompanyView = DefaultCompanyView ?? target.DefaultCompanyView;
        target.EnableInlineItemInsert = EnableInlineItemInsert ?? target.EnableInlineItemInsert;
        target.RemoveItemSearchFocusOnEnter = RemoveItemSearchFocusOnEnter ?? target.RemoveItemSearchFocusOnEnter;
        target.SerialNumberMandatory = SerialNumberMandatory ?? target.SerialNumberMandatory;
        target.LegalPersonMandatoryWhenSerialNumberEntered = LegalPersonMandatoryWhenSerialNumberEntered ?? target.LegalPersonMandatoryWhenSerialNumberEntered;
        target.DisableAutomaticPaymentFinish = DisableAutomaticPaymentFinish ?? target.DisableAutomaticPaymentFinish;
        target.NegativeQuantityControl = NegativeQuantityControl ?? target.NegativeQuantityControl;
    }
}
