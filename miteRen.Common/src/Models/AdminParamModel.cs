/*
 * Holds the company-wide options an administrator sets: the default button schema, company view
 * and reports, prompts shown while drafting and printing, checks on serial numbers, partners,
 * payments and negative quantities, and the outgoing-mail account with its server, sign-in mode
 * and stored tokens. It is a serializable set of auto-properties with no logic, so each value is
 * simply the last one assigned.
 */
namespace miteRen.Common.Models;

/// <summary>
/// Company-wide settings an administrator edits; CompanySettingsUpdateDto.ApplyTo merges updates into it.
/// </summary>
[Serializable]
public class AdminParamModel : BaseParamModel
{
    public string? DefaultButtonSchema { get; set; }
    public bool AskDraftName { get; set; }
    public bool ShowPricelistChooser { get; set; }
    public string? SMTPServer { get; set; }
    /// <summary>
    /// Zero until set; no default port is filled in here.
    /// </summary>
    public int SMTPPort { get; set; }
    public string? Username { get; set; }
    public string? SenderName { get; set; }
    /// <summary>
    /// Stored as a plain int, so any number round-trips through serialization.
    /// </summary>
    public int AuthType { get; set; }
    public int EmailProvider { get; set; }
    public string? Password { get; set; }
    public string? RefreshToken { get; set; }
    public string? VMSIDToken { get; set; }
    public bool UseSSL { get; set; }
    public string? EmailSignature { get; set; }
    public bool AllowSavingPartnersWithoutCodeTable { get; set; }
    public string? FinishRegisterEmailAddress { get; set; }
    public bool AskPrintCopyReason { get; set; }
    public bool ShowRegisterTextBeforeName { get; set; }
    public ReportParamModel? DefaultReports { get; set; }
    public bool AllowSynchronizationCancellation { get; set; }
    public bool ShowName2OnTiles { get; set; }
    public bool AllowViewEditing { get; set; }
    public string? DefaultCompanyView { get; set; }
    public bool EnableInlineItemInsert { get; set; }
    public bool RemoveItemSearchFocusOnEnter { get; set; }
    public bool SerialNumberMandatory { get; set; }
    public bool LegalPersonMandatoryWhenSerialNumberEntered { get; set; }
    public bool DisableAutomaticPaymentFinish { get; set; }
    public bool NegativeQuantityControl { get; set; }
}
