/*
 * Turns each client UI text into a typed method that looks up a fixed, dot-separated resource key
 * through one injected localizer. Every named getter passes its key and its optional format
 * arguments to Get. Get reads the IStringLocalizer indexer on that localizer and turns the
 * LocalizedString it returns into a plain string. The only state is the localizer reference, which
 * the constructor sets once. Get is virtual and every getter routes through it, so overriding Get
 * alone changes how all of these texts are resolved.
 */
using Microsoft.Extensions.Localization;
using miteRen.Infrastructure.Client.Services;

namespace GeneratedLocalization.miteRen.Infrastructure.Client;

public partial class ClientLocalizer
{
    /// <summary>
    /// The only field. It is written once in the constructor and never reassigned, and every lookup
    /// in the class reads it. Its declared type is the IZenmerexStringLocalizer interface
    /// parameterized by ClientLocalizationLoader. Get relies on the same object also implementing
    /// IStringLocalizer, because it casts to that interface before indexing.
    /// </summary>
    private readonly global::miteRen.Common.Localization.Shared.Interfaces.IZenmerexStringLocalizer<ClientLocalizationLoader> _loc;

    /// <summary>
    /// Stores the injected localizer as given, with no null check. A null argument is accepted here
    /// and only fails later. On the first lookup, the cast in Get turns null into a null
    /// IStringLocalizer, and indexing that throws NullReferenceException.
    /// </summary>
    public ClientLocalizer(global::miteRen.Common.Localization.Shared.Interfaces.IZenmerexStringLocalizer<ClientLocalizationLoader> loc)
    {
        _loc = loc;
    }

    /// <summary>
    /// Resolves one key. It casts the localizer to IStringLocalizer so that the indexer taking a
    /// name and an argument array is used. It then converts the LocalizedString result to string
    /// through the conversion operator that LocalizedString defines, which yields its Value. The
    /// localizer decides how placeholders are filled and what happens for a missing key or too few
    /// arguments; this method adds no fallback. Example: GetBatchNumberEntered(3) becomes
    /// Get("BatchNumber.Entered", new object[] { 3 }), which becomes the localizer's indexer with
    /// ("BatchNumber.Entered", [3]).
    /// </summary>
    public virtual string Get(string key, params object[] arguments)
    {
        // The cast to IStringLocalizer throws InvalidCastException if the injected object does not
        // implement that interface. The outer (string) cast invokes the LocalizedString
        // conversion, which gives null rather than throwing when the indexer returns a null
        // LocalizedString.
        return (string)((IStringLocalizer)_loc)[key, arguments];
    }

    /// <summary>
    /// Every getter from here on has this shape: a fixed key literal, with the params array passed
    /// through untouched. A call with no arguments sends an empty array. A call with an explicit
    /// null as the only argument sends a null array instead of an array holding null, and how the
    /// localizer handles that is up to it.
    /// </summary>
    public virtual string GetAccountingBookGroupCode(params object[] arguments) => Get("AccountingBookGroup.Code", arguments);

    public virtual string GetAccountingBookGroupName(params object[] arguments) => Get("AccountingBookGroup.Name", arguments);

    /// <summary>
    /// A method name is its key with the dots removed and Get put in front. For example,
    /// "AdminPanel.DialogTitle" becomes GetAdminPanelDialogTitle. Because the dots are dropped, a
    /// name cannot be turned back into a key reliably. To rename or find a resource, search for the
    /// string literal, not for the method name.
    /// </summary>
    public virtual string GetAdminPanelDialogTitle(params object[] arguments) => Get("AdminPanel.DialogTitle", arguments);

    /// <summary>
    /// Password and PasswordIncorrect are separate keys, not one key plus a flag. The
    /// incorrect-password text is resolved on its own and can take its own arguments.
    /// </summary>
    public virtual string GetAdminPanelPassword(params object[] arguments) => Get("AdminPanel.Password", arguments);

    public virtual string GetAdminPanelPasswordIncorrect(params object[] arguments) => Get("AdminPanel.PasswordIncorrect", arguments);

    /// <summary>
    /// Deep keys keep every segment. "AdminPanel.ServiceModule.Actions.ActionQuestion" loses all
    /// three of its dots in the method name, so the name gets longer with each level of nesting.
    /// </summary>
    public virtual string GetAdminPanelServiceModuleActionsActionQuestion(params object[] arguments) => Get("AdminPanel.ServiceModule.Actions.ActionQuestion", arguments);

    public virtual string GetAdminPanelServiceModuleActionsActionQuestionTitle(params object[] arguments) => Get("AdminPanel.ServiceModule.Actions.ActionQuestionTitle", arguments);

    /// <summary>
    /// The ChangeUrl keys keep the upper-case URL segment exactly as written. Method names copy
    /// each segment's casing unchanged, which is why this name ends in ExistingURL.
    /// </summary>
    public virtual string GetAdminPanelServiceModuleActionsChangeUrlExistingURL(params object[] arguments) => Get("AdminPanel.ServiceModule.Actions.ChangeUrl.ExistingURL", arguments);

    public virtual string GetAdminPanelServiceModuleActionsChangeUrlNewURL(params object[] arguments) => Get("AdminPanel.ServiceModule.Actions.ChangeUrl.NewURL", arguments);

    public virtual string GetAdminPanelServiceModuleActionsChangeUrlTitle(params object[] arguments) => Get("AdminPanel.ServiceModule.Actions.ChangeUrl.Title", arguments);

    public virtual string GetAdminPanelServiceModuleActionsDownloadMissingInvoices(params object[] arguments) => Get("AdminPanel.ServiceModule.Actions.DownloadMissingInvoices", arguments);

    public virtual string GetAdminPanelServiceModuleActionsDownloadMissingInvoicesAll(params object[] arguments) => Get("AdminPanel.ServiceModule.Actions.DownloadMissingInvoicesAll", arguments);

    /// <summary>
    /// Failure and Success sit side by side as two independent keys. Callers pick one per outcome,
    /// and each one gets whatever arguments that caller passes.
    /// </summary>
    public virtual string GetAdminPanelServiceModuleActionsFailure(params object[] arguments) => Get("AdminPanel.ServiceModule.Actions.Failure", arguments);

    public virtual string GetAdminPanelServiceModuleActionsFiscalizeInvoices(params object[] arguments) => Get("AdminPanel.ServiceModule.Actions.FiscalizeInvoices", arguments);

    public virtual string GetAdminPanelServiceModuleActionsForceFullSyncUnsyncedInvoices(params object[] arguments) => Get("AdminPanel.ServiceModule.Actions.ForceFullSyncUnsyncedInvoices", arguments);

    public virtual string GetAdminPanelServiceModuleActionsRefreshRegistration(params object[] arguments) => Get("AdminPanel.ServiceModule.Actions.RefreshRegistration", arguments);

    public virtual string GetAdminPanelServiceModuleActionsRegisterNewDevice(params object[] arguments) => Get("AdminPanel.ServiceModule.Actions.RegisterNewDevice", arguments);

    public virtual string GetAdminPanelServiceModuleActionsRemoveDevice(params object[] arguments) => Get("AdminPanel.ServiceModule.Actions.RemoveDevice", arguments);

    public virtual string GetAdminPanelServiceModuleActionsSetMissingPrintCopies(params object[] arguments) => Get("AdminPanel.ServiceModule.Actions.SetMissingPrintCopies", arguments);

    public virtual string GetAdminPanelServiceModuleActionsSuccess(params object[] arguments) => Get("AdminPanel.ServiceModule.Actions.Success", arguments);

    /// <summary>
    /// The segment is used as it stands, both in the key literal and in the method name, with no
    /// change of case.
    /// </summary>
    public virtual string GetAdminPanelServiceModuleActionsSyncEORZOI(params object[] arguments) => Get("AdminPanel.ServiceModule.Actions.SyncEORZOI", arguments);

    public virtual string GetAdminPanelServiceModuleActionsSynchronizeVouchers(params object[] arguments) => Get("AdminPanel.ServiceModule.Actions.SynchronizeVouchers", arguments);

    /// <summary>
    /// TechnicalCorrection has its own sub-level under Actions, holding Exit and Title. Each of
    /// them is a separate lookup, like any other key.
    /// </summary>
    public virtual string GetAdminPanelServiceModuleActionsTechnicalCorrectionExit(params object[] arguments) => Get("AdminPanel.ServiceModule.Actions.TechnicalCorrection.Exit", arguments);

    public virtual string GetAdminPanelServiceModuleActionsTechnicalCorrectionTitle(params object[] arguments) => Get("AdminPanel.ServiceModule.Actions.TechnicalCorrection.Title", arguments);

    public virtual string GetAdminPanelServiceModuleActionsTitle(params object[] arguments) => Get("AdminPanel.ServiceModule.Actions.Title", arguments);

    /// <summary>
    /// The ViewEditMode keys form one sub-level with seven entries, from Enabled to Title. Self is
    /// just another leaf key here; nothing in this class treats it specially.
    /// </summary>
    public virtual string GetAdminPanelServiceModuleActionsViewEditModeEnabled(params object[] arguments) => Get("AdminPanel.ServiceModule.Actions.ViewEditMode.Enabled", arguments);

    public virtual string GetAdminPanelServiceModuleActionsViewEditModeExitAfterSave(params object[] arguments) => Get("AdminPanel.ServiceModule.Actions.ViewEditMode.ExitAfterSave", arguments);

    public virtual string GetAdminPanelServiceModuleActionsViewEditModeSaveCompany(params object[] arguments) => Get("AdminPanel.ServiceModule.Actions.ViewEditMode.SaveCompany", arguments);

    public virtual string GetAdminPanelServiceModuleActionsViewEditModeSaveDevice(params object[] arguments) => Get("AdminPanel.ServiceModule.Actions.ViewEditMode.SaveDevice", arguments);

    public virtual string GetAdminPanelServiceModuleActionsViewEditModeSaveMode(params object[] arguments) => Get("AdminPanel.ServiceModule.Actions.ViewEditMode.SaveMode", arguments);

    public virtual string GetAdminPanelServiceModuleActionsViewEditModeSelf(params object[] arguments) => Get("AdminPanel.ServiceModule.Actions.ViewEditMode.Self", arguments);

    public virtual string GetAdminPanelServiceModuleActionsViewEditModeTitle(params object[] arguments) => Get("AdminPanel.ServiceModule.Actions.ViewEditMode.Title", arguments);

    /// <summary>
    /// This method maps to the nested key "Actions.Void.Description", while
    /// GetAdminPanelServiceModuleActionsVoidInvoice below maps to "Actions.VoidInvoice", with no
    /// dot. The two names look alike, but the keys sit at different levels of the key tree.
    /// </summary>
    public virtual string GetAdminPanelServiceModuleActionsVoidDescription(params object[] arguments) => Get("AdminPanel.ServiceModule.Actions.Void.Description", arguments);

    public virtual string GetAdminPanelServiceModuleActionsVoidInvoiceFound(params object[] arguments) => Get("AdminPanel.ServiceModule.Actions.Void.InvoiceFound", arguments);

    public virtual string GetAdminPanelServiceModuleActionsVoidNoInvoiceFound(params object[] arguments) => Get("AdminPanel.ServiceModule.Actions.Void.NoInvoiceFound", arguments);

    public virtual string GetAdminPanelServiceModuleActionsVoidTitle(params object[] arguments) => Get("AdminPanel.ServiceModule.Actions.Void.Title", arguments);

    /// <summary>
    /// This is a single segment, VoidInvoice, directly under Actions. It is not under the Void
    /// sub-level used by the four getters just above.
    /// </summary>
    public virtual string GetAdminPanelServiceModuleActionsVoidInvoice(params object[] arguments) => Get("AdminPanel.ServiceModule.Actions.VoidInvoice", arguments);

    public virtual string GetAdminPanelServiceModuleActionsWarehouse(params object[] arguments) => Get("AdminPanel.ServiceModule.Actions.Warehouse", arguments);

    /// <summary>
    /// Close, ContextState and Title live directly under ServiceModule, not under Actions. The
    /// Data.InvoiceValues.Title key goes two levels deeper again.
    /// </summary>
    public virtual string GetAdminPanelServiceModuleClose(params object[] arguments) => Get("AdminPanel.ServiceModule.Close", arguments);

    public virtual string GetAdminPanelServiceModuleContextState(params object[] arguments) => Get("AdminPanel.ServiceModule.ContextState", arguments);

    public virtual string GetAdminPanelServiceModuleDataInvoiceValuesTitle(params object[] arguments) => Get("AdminPanel.ServiceModule.Data.InvoiceValues.Title", arguments);

    public virtual string GetAdminPanelServiceModuleTitle(params object[] arguments) => Get("AdminPanel.ServiceModule.Title", arguments);

    /// <summary>
    /// From here on, each top-level key family is simply listed after the previous one. Analytic,
    /// AccountingBookGroup, Clerk, CostCenter and CostUnit each have their own Code and Name pair,
    /// and these are distinct keys.
    /// </summary>
    public virtual string GetAnalyticCode(params object[] arguments) => Get("Analytic.Code", arguments);

    public virtual string GetAnalyticName(params object[] arguments) => Get("Analytic.Name", arguments);

    /// <summary>
    /// The Alt variants are separate keys that sit beside their base keys. Nothing here picks one
    /// or the other; each caller decides which getter to call.
    /// </summary>
    public virtual string GetBackendConnectionStartupBeforeFirstLogin(params object[] arguments) => Get("BackendConnectionStartup.BeforeFirstLogin", arguments);

    public virtual string GetBackendConnectionStartupBeforeFirstLoginAlt(params object[] arguments) => Get("BackendConnectionStartup.BeforeFirstLoginAlt", arguments);

    public virtual string GetBackendConnectionStartupConnect(params object[] arguments) => Get("BackendConnectionStartup.Connect", arguments);

    public virtual string GetBackendConnectionStartupConnectAlt(params object[] arguments) => Get("BackendConnectionStartup.ConnectAlt", arguments);

    public virtual string GetBackendConnectionStartupPreparingData(params object[] arguments) => Get("BackendConnectionStartup.PreparingData", arguments);

    public virtual string GetBackendConnectionStartupStart(params object[] arguments) => Get("BackendConnectionStartup.Start", arguments);

    /// <summary>
    /// Entered, Error, Item, Search, Selected and Title sit directly under BatchNumber. The Grid
    /// entries are one level deeper.
    /// </summary>
    public virtual string GetBatchNumberEntered(params object[] arguments) => Get("BatchNumber.Entered", arguments);

    public virtual string GetBatchNumberError(params object[] arguments) => Get("BatchNumber.Error", arguments);

    public virtual string GetBatchNumberGridAmount(params object[] arguments) => Get("BatchNumber.Grid.Amount", arguments);

    /// <summary>
    /// The key repeats its first segment ("BatchNumber.Grid.BatchNumber"), and the method name
    /// repeats it too, because the name is only a concatenation of segments.
    /// </summary>
    public virtual string GetBatchNumberGridBatchNumber(params object[] arguments) => Get("BatchNumber.Grid.BatchNumber", arguments);

    public virtual string GetBatchNumberGridDate(params object[] arguments) => Get("BatchNumber.Grid.Date", arguments);

    public virtual string GetBatchNumberGridLegalPersonId(params object[] arguments) => Get("BatchNumber.Grid.LegalPersonId", arguments);

    public virtual string GetBatchNumberGridLegalPersonName(params object[] arguments) => Get("BatchNumber.Grid.LegalPersonName", arguments);

    public virtual string GetBatchNumberItem(params object[] arguments) => Get("BatchNumber.Item", arguments);

    public virtual string GetBatchNumberSearch(params object[] arguments) => Get("BatchNumber.Search", arguments);

    public virtual string GetBatchNumberSelected(params object[] arguments) => Get("BatchNumber.Selected", arguments);

    public virtual string GetBatchNumberTitle(params object[] arguments) => Get("BatchNumber.Title", arguments);

    /// <summary>
    /// The Blockage keys split one situation into three separate texts: Issue, Solution and
    /// Warning. They are looked up one at a time.
    /// </summary>
    public virtual string GetBlockageIssue(params object[] arguments) => Get("Blockage.Issue", arguments);

    public virtual string GetBlockageSolution(params object[] arguments) => Get("Blockage.Solution", arguments);

    public virtual string GetBlockageWarning(params object[] arguments) => Get("Blockage.Warning", arguments);

    /// <summary>
    /// The Buttons keys are plain labels. Any arguments passed are still forwarded to the localizer
    /// unchanged.
    /// </summary>
    public virtual string GetButtonsExit(params object[] arguments) => Get("Buttons.Exit", arguments);

    public virtual string GetButtonsFullscreen(params object[] arguments) => Get("Buttons.Fullscreen", arguments);

    public virtual string GetButtonsLanguages(params object[] arguments) => Get("Buttons.Languages", arguments);

    public virtual string GetButtonsRemoteAccess(params object[] arguments) => Get("Buttons.RemoteAccess", arguments);

    public virtual string GetButtonsSettings(params object[] arguments) => Get("Buttons.Settings", arguments);

    public virtual string GetButtonsZoomIn(params object[] arguments) => Get("Buttons.ZoomIn", arguments);

    public virtual string GetButtonsZoomOut(params object[] arguments) => Get("Buttons.ZoomOut", arguments);

    /// <summary>
    /// The Certificate family nests under "Certificate." with a dot. Compare the keys further down
    /// that begin with "Certificate" and have no dot.
    /// </summary>
    public virtual string GetCertificateErrorCompanyInfo(params object[] arguments) => Get("Certificate.ErrorCompanyInfo", arguments);

    public virtual string GetCertificateErrorReading(params object[] arguments) => Get("Certificate.ErrorReading", arguments);

    /// <summary>
    /// GetCertificateExpired resolves "Certificate.Expired". That is a different entry from
    /// "CertificateExpiredMessage" and "CertificateExpiredTitle" below, even though the method
    /// names share the same prefix.
    /// </summary>
    public virtual string GetCertificateExpired(params object[] arguments) => Get("Certificate.Expired", arguments);

    public virtual string GetCertificateIssuerNotValid(params object[] arguments) => Get("Certificate.IssuerNotValid", arguments);

    public virtual string GetCertificateNotSelected(params object[] arguments) => Get("Certificate.NotSelected", arguments);

    public virtual string GetCertificateReading(params object[] arguments) => Get("Certificate.Reading", arguments);

    public virtual string GetCertificateSelect(params object[] arguments) => Get("Certificate.Select", arguments);

    public virtual string GetCertificateSelected(params object[] arguments) => Get("Certificate.Selected", arguments);

    public virtual string GetCertificateSelectOne(params object[] arguments) => Get("Certificate.SelectOne", arguments);

    /// <summary>
    /// Server, Used, UsedServer and UsingServerCert are four separate keys. Each getter resolves
    /// only its own entry.
    /// </summary>
    public virtual string GetCertificateServer(params object[] arguments) => Get("Certificate.Server", arguments);

    public virtual string GetCertificateUse(params object[] arguments) => Get("Certificate.Use", arguments);

    public virtual string GetCertificateUsed(params object[] arguments) => Get("Certificate.Used", arguments);

    public virtual string GetCertificateUsedServer(params object[] arguments) => Get("Certificate.UsedServer", arguments);

    public virtual string GetCertificateUsingServerCert(params object[] arguments) => Get("Certificate.UsingServerCert", arguments);

    public virtual string GetCertificateValidUntil(params object[] arguments) => Get("Certificate.ValidUntil", arguments);

    public virtual string GetCertificateVATInvalid(params object[] arguments) => Get("Certificate.VATInvalid", arguments);

    /// <summary>
    /// The keys in this getter and the next two have no dot after Certificate, so they are
    /// top-level keys outside the Certificate family. Renaming the resource to
    /// "Certificate.ExpiredMessage" would need this literal changed, while the method name would
    /// stay GetCertificateExpiredMessage.
    /// </summary>
    public virtual string GetCertificateExpiredMessage(params object[] arguments) => Get("CertificateExpiredMessage", arguments);

    public virtual string GetCertificateExpiredTitle(params object[] arguments) => Get("CertificateExpiredTitle", arguments);

    public virtual string GetCertificateWarning(params object[] arguments) => Get("CertificateWarning", arguments);

    public virtual string GetClerkCode(params object[] arguments) => Get("Clerk.Code", arguments);

    public virtual string GetClerkName(params object[] arguments) => Get("Clerk.Name", arguments);

    /// <summary>
    /// The CodeTableSearch family has a single key, Title.
    /// </summary>
    public virtual string GetCodeTableSearchTitle(params object[] arguments) => Get("CodeTableSearch.Title", arguments);

    public virtual string GetCostCenterCode(params object[] arguments) => Get("CostCenter.Code", arguments);

    /// <summary>
    /// A segment may end in a digit. "CostCenter.CostCenter2" stays one key, and nothing in this
    /// class builds key names from numbers at run time.
    /// </summary>
    public virtual string GetCostCenterCostCenter2(params object[] arguments) => Get("CostCenter.CostCenter2", arguments);

    public virtual string GetCostCenterGeneralLedgerId(params object[] arguments) => Get("CostCenter.GeneralLedgerId", arguments);

    public virtual string GetCostCenterName(params object[] arguments) => Get("CostCenter.Name", arguments);

    public virtual string GetCostUnitCode(params object[] arguments) => Get("CostUnit.Code", arguments);

    public virtual string GetCostUnitName(params object[] arguments) => Get("CostUnit.Name", arguments);

    /// <summary>
    /// The CustomerDisplay keys cover both monitor setup texts and receipt texts under the same
    /// top-level segment. The Receipt texts are flat keys (ReceiptTotal, ReceiptThankYou), not a
    /// nested Receipt level.
    /// </summary>
    public virtual string GetCustomerDisplayMonitorName(params object[] arguments) => Get("CustomerDisplay.MonitorName", arguments);

    public virtual string GetCustomerDisplayMonitorSetting(params object[] arguments) => Get("CustomerDisplay.MonitorSetting", arguments);

    public virtual string GetCustomerDisplayPrimarySuffix(params object[] arguments) => Get("CustomerDisplay.PrimarySuffix", arguments);

    public virtual string GetCustomerDisplayReceiptDeliveryNote(params object[] arguments) => Get("CustomerDisplay.ReceiptDeliveryNote", arguments);

    public virtual string GetCustomerDisplayReceiptInvoiceDiscount(params object[] arguments) => Get("CustomerDisplay.ReceiptInvoiceDiscount", arguments);

    public virtual string GetCustomerDisplayReceiptItemDiscount(params object[] arguments) => Get("CustomerDisplay.ReceiptItemDiscount", arguments);

    public virtual string GetCustomerDisplayReceiptPurchase(params object[] arguments) => Get("CustomerDisplay.ReceiptPurchase", arguments);

    /// <summary>
    /// ReceiptThankYou and ReceiptThankYouMessage are separate keys. The longer name is not built
    /// from the shorter one.
    /// </summary>
    public virtual string GetCustomerDisplayReceiptThankYou(params object[] arguments) => Get("CustomerDisplay.ReceiptThankYou", arguments);

    public virtual string GetCustomerDisplayReceiptThankYouMessage(params object[] arguments) => Get("CustomerDisplay.ReceiptThankYouMessage", arguments);

    public virtual string GetCustomerDisplayReceiptTotal(params object[] arguments) => Get("CustomerDisplay.ReceiptTotal", arguments);

    public virtual string GetCustomerDisplayRequiresTwoMonitors(params object[] arguments) => Get("CustomerDisplay.RequiresTwoMonitors", arguments);

    public virtual string GetCustomerDisplaySelectSecondaryMonitor(params object[] arguments) => Get("CustomerDisplay.SelectSecondaryMonitor", arguments);

    public virtual string GetCustomerDisplayWindowTitle(params object[] arguments) => Get("CustomerDisplay.WindowTitle", arguments);

    /// <summary>
    /// DatabaseViewer has the largest flat family in this class. Every entry is exactly one segment
    /// below DatabaseViewer, with no deeper nesting.
    /// </summary>
    public virtual string GetDatabaseViewerAddRow(params object[] arguments) => Get("DatabaseViewer.AddRow", arguments);

    public virtual string GetDatabaseViewerAffected(params object[] arguments) => Get("DatabaseViewer.Affected", arguments);

    public virtual string GetDatabaseViewerCancel(params object[] arguments) => Get("DatabaseViewer.Cancel", arguments);

    public virtual string GetDatabaseViewerCancelled(params object[] arguments) => Get("DatabaseViewer.Cancelled", arguments);

    public virtual string GetDatabaseViewerCodeTable(params object[] arguments) => Get("DatabaseViewer.CodeTable", arguments);

    public virtual string GetDatabaseViewerCodeTableRefreshFailed(params object[] arguments) => Get("DatabaseViewer.CodeTableRefreshFailed", arguments);

    public virtual string GetDatabaseViewerColumns(params object[] arguments) => Get("DatabaseViewer.Columns", arguments);

    /// <summary>
    /// Confirmation texts such as ConfirmDelete and SavePrompt take whatever arguments the caller
    /// supplies, for example a count or a name, and the localizer formats them.
    /// </summary>
    public virtual string GetDatabaseViewerConfirmDelete(params object[] arguments) => Get("DatabaseViewer.ConfirmDelete", arguments);

    public virtual string GetDatabaseViewerData(params object[] arguments) => Get("DatabaseViewer.Data", arguments);

    public virtual string GetDatabaseViewerDatabases(params object[] arguments) => Get("DatabaseViewer.Databases", arguments);

    public virtual string GetDatabaseViewerDelete(params object[] arguments) => Get("DatabaseViewer.Delete", arguments);

    public virtual string GetDatabaseViewerDiscard(params object[] arguments) => Get("DatabaseViewer.Discard", arguments);

    public virtual string GetDatabaseViewerExit(params object[] arguments) => Get("DatabaseViewer.Exit", arguments);

    public virtual string GetDatabaseViewerLockWarning(params object[] arguments) => Get("DatabaseViewer.LockWarning", arguments);

    public virtual string GetDatabaseViewerLogs(params object[] arguments) => Get("DatabaseViewer.Logs", arguments);

    public virtual string GetDatabaseViewerMain(params object[] arguments) => Get("DatabaseViewer.Main", arguments);

    public virtual string GetDatabaseViewerMissing(params object[] arguments) => Get("DatabaseViewer.Missing", arguments);

    public virtual string GetDatabaseViewerNext(params object[] arguments) => Get("DatabaseViewer.Next", arguments);

    /// <summary>
    /// "Null" here is only the key's last segment. This getter passes the literal
    /// "DatabaseViewer.Null" like any other key, and nothing in this class treats it as a null
    /// value.
    /// </summary>
    public virtual string GetDatabaseViewerNull(params object[] arguments) => Get("DatabaseViewer.Null", arguments);

    public virtual string GetDatabaseViewerOpen(params object[] arguments) => Get("DatabaseViewer.Open", arguments);

    public virtual string GetDatabaseViewerPartialSave(params object[] arguments) => Get("DatabaseViewer.PartialSave", arguments);

    public virtual string GetDatabaseViewerPassword(params object[] arguments) => Get("DatabaseViewer.Password", arguments);

    /// <summary>
    /// This key sits under DatabaseViewer, apart from AdminPanel.PasswordIncorrect. The two getters
    /// resolve separate entries that can differ.
    /// </summary>
    public virtual string GetDatabaseViewerPasswordIncorrect(params object[] arguments) => Get("DatabaseViewer.PasswordIncorrect", arguments);

    public virtual string GetDatabaseViewerPrevious(params object[] arguments) => Get("DatabaseViewer.Previous", arguments);

    public virtual string GetDatabaseViewerQuery(params object[] arguments) => Get("DatabaseViewer.Query", arguments);

    public virtual string GetDatabaseViewerReadOnly(params object[] arguments) => Get("DatabaseViewer.ReadOnly", arguments);

    public virtual string GetDatabaseViewerResults(params object[] arguments) => Get("DatabaseViewer.Results", arguments);

    public virtual string GetDatabaseViewerRun(params object[] arguments) => Get("DatabaseViewer.Run", arguments);

    public virtual string GetDatabaseViewerSave(params object[] arguments) => Get("DatabaseViewer.Save", arguments);

    public virtual string GetDatabaseViewerSavePrompt(params object[] arguments) => Get("DatabaseViewer.SavePrompt", arguments);

    public virtual string GetDatabaseViewerStay(params object[] arguments) => Get("DatabaseViewer.Stay", arguments);

    public virtual string GetDatabaseViewerTables(params object[] arguments) => Get("DatabaseViewer.Tables", arguments);

    public virtual string GetDatabaseViewerTitle(params object[] arguments) => Get("DatabaseViewer.Title", arguments);

    /// <summary>
    /// Truncated is the last DatabaseViewer key. The next family nests two levels deep, under
    /// DeliveryNotes.DeliveryNote.
    /// </summary>
    public virtual string GetDatabaseViewerTruncated(params object[] arguments) => Get("DatabaseViewer.Truncated", arguments);

    /// <summary>
    /// A segment may start with a digit, as in "76aInvalid". The method name is still a valid
    /// identifier because the Get prefix and the earlier segments come before it.
    /// </summary>
    public virtual string GetDeliveryNotesDeliveryNote76aInvalid(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.76aInvalid", arguments);

    /// <summary>
    /// The Advances keys form a sub-level under DeliveryNote. AmountError, OnlineError and
    /// ValidationError are three separate error texts, not one text chosen by an argument.
    /// </summary>
    public virtual string GetDeliveryNotesDeliveryNoteAdvancesAmount(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.Advances.Amount", arguments);

    public virtual string GetDeliveryNotesDeliveryNoteAdvancesAmountError(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.Advances.AmountError", arguments);

    public virtual string GetDeliveryNotesDeliveryNoteAdvancesNumber(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.Advances.Number", arguments);

    public virtual string GetDeliveryNotesDeliveryNoteAdvancesOnlineError(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.Advances.OnlineError", arguments);

    public virtual string GetDeliveryNotesDeliveryNoteAdvancesTitle(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.Advances.Title", arguments);

    public virtual string GetDeliveryNotesDeliveryNoteAdvancesValidationError(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.Advances.ValidationError", arguments);

    public virtual string GetDeliveryNotesDeliveryNoteAdvancesYear(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.Advances.Year", arguments);

    /// <summary>
    /// Amount and AmountLabel, and AmountWithoutVAT and AmountWithoutVATLabel, are pairs of
    /// separate keys. The Label variants are distinct entries, not made by changing the base text.
    /// </summary>
    public virtual string GetDeliveryNotesDeliveryNoteAmount(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.Amount", arguments);

    public virtual string GetDeliveryNotesDeliveryNoteAmountLabel(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.AmountLabel", arguments);

    public virtual string GetDeliveryNotesDeliveryNoteAmountWithoutVAT(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.AmountWithoutVAT", arguments);

    public virtual string GetDeliveryNotesDeliveryNoteAmountWithoutVATLabel(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.AmountWithoutVATLabel", arguments);

    public virtual string GetDeliveryNotesDeliveryNoteAnalytics(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.Analytics", arguments);

    public virtual string GetDeliveryNotesDeliveryNoteBeginNew(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.BeginNew", arguments);

    public virtual string GetDeliveryNotesDeliveryNoteBookGroup(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.BookGroup", arguments);

    /// <summary>
    /// ChangeTransactionType and ChangeTransactionTypeAllItems are one flat segment each under
    /// DeliveryNote, not a parent key with a child.
    /// </summary>
    public virtual string GetDeliveryNotesDeliveryNoteChangeTransactionType(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.ChangeTransactionType", arguments);

    public virtual string GetDeliveryNotesDeliveryNoteChangeTransactionTypeAllItems(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.ChangeTransactionTypeAllItems", arguments);

    public virtual string GetDeliveryNotesDeliveryNoteClerk(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.Clerk", arguments);

    public virtual string GetDeliveryNotesDeliveryNoteConsignation(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.Consignation", arguments);

    public virtual string GetDeliveryNotesDeliveryNoteConsignationWarehouse(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.ConsignationWarehouse", arguments);

    public virtual string GetDeliveryNotesDeliveryNoteCostCenter(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.CostCenter", arguments);

    public virtual string GetDeliveryNotesDeliveryNoteCostUnit(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.CostUnit", arguments);

    public virtual string GetDeliveryNotesDeliveryNoteCurrency(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.Currency", arguments);

    public virtual string GetDeliveryNotesDeliveryNoteDate(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.Date", arguments);

    /// <summary>
    /// DiscardChangesQuestion and DiscardQuestion are independent keys. A caller that wants the
    /// other wording must call the other getter.
    /// </summary>
    public virtual string GetDeliveryNotesDeliveryNoteDiscardChangesQuestion(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.DiscardChangesQuestion", arguments);

    public virtual string GetDeliveryNotesDeliveryNoteDiscardQuestion(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.DiscardQuestion", arguments);

    public virtual string GetDeliveryNotesDeliveryNoteDiscount(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.Discount", arguments);

    /// <summary>
    /// Discount1 to Discount3 are three fixed keys. A discount number cannot be passed as an
    /// argument to choose among them; each number has its own getter.
    /// </summary>
    public virtual string GetDeliveryNotesDeliveryNoteDiscount1(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.Discount1", arguments);

    public virtual string GetDeliveryNotesDeliveryNoteDiscount2(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.Discount2", arguments);

    public virtual string GetDeliveryNotesDeliveryNoteDiscount3(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.Discount3", arguments);

    /// <summary>
    /// DiscountAmount, DiscountGroup and DiscountSetItems sit at the DeliveryNote level. The
    /// ExtendedItemInfo getters below reuse some of these leaf names at a deeper level.
    /// </summary>
    public virtual string GetDeliveryNotesDeliveryNoteDiscountAmount(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.DiscountAmount", arguments);

    public virtual string GetDeliveryNotesDeliveryNoteDiscountGroup(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.DiscountGroup", arguments);

    public virtual string GetDeliveryNotesDeliveryNoteDiscountSetItems(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.DiscountSetItems", arguments);

    public virtual string GetDeliveryNotesDeliveryNoteEdit(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.Edit", arguments);

    public virtual string GetDeliveryNotesDeliveryNoteEmail(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.Email", arguments);

    public virtual string GetDeliveryNotesDeliveryNoteError(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.Error", arguments);

    /// <summary>
    /// The ExtendedItemInfo keys repeat leaf names used one level up, such as Analytics, Discount
    /// and DiscountAmount. GetDeliveryNotesDeliveryNoteExtendedItemInfoDiscount and
    /// GetDeliveryNotesDeliveryNoteDiscount therefore resolve different entries.
    /// </summary>
    public virtual string GetDeliveryNotesDeliveryNoteExtendedItemInfoAnalytics(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.ExtendedItemInfo.Analytics", arguments);

    public virtual string GetDeliveryNotesDeliveryNoteExtendedItemInfoDiscount(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.ExtendedItemInfo.Discount", arguments);

    public virtual string GetDeliveryNotesDeliveryNoteExtendedItemInfoDiscountAmount(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.ExtendedItemInfo.DiscountAmount", arguments);

    public virtual string GetDeliveryNotesDeliveryNoteExtendedItemInfoId(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.ExtendedItemInfo.Id", arguments);

    public virtual string GetDeliveryNotesDeliveryNoteExtendedItemInfoItem(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.ExtendedItemInfo.Item", arguments);

    /// <summary>
    /// Name1 and Name2 are separate numbered keys, like Discount1 to Discount3. Each is resolved on
    /// its own.
    /// </summary>
    public virtual string GetDeliveryNotesDeliveryNoteExtendedItemInfoName1(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.ExtendedItemInfo.Name1", arguments);

    public virtual string GetDeliveryNotesDeliveryNoteExtendedItemInfoName2(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.ExtendedItemInfo.Name2", arguments);

    public virtual string GetDeliveryNotesDeliveryNoteExtendedItemInfoPrice(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.ExtendedItemInfo.Price", arguments);

    /// <summary>
    /// This is the last getter. PriceVAT is its own key next to Price, and like every other getter
    /// it forwards its arguments unchanged through Get.
    /// </summary>
    public virtual string GetDeliveryNotesDeliveryNoteExtendedItemInfoPriceVAT(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.ExtendedItemInfo.PriceVAT", arguments);
}
