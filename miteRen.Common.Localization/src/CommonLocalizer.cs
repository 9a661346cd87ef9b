/*
 * Maps fixed, dot-separated text keys to localized strings by handing each key and its formatting
 * arguments to an injected IZenmerexStringLocalizer bound to CommonLocalizationLoader. The
 * constructor stores that localizer once. After that, every named accessor forwards a hard-coded
 * key literal to Get, which is the single place that touches the localizer. Callers therefore
 * never type key strings themselves, and lookup behaviour for every key can be changed by
 * overriding Get alone. No state is kept beyond the injected localizer, and no call order is
 * required once the object is constructed.
 */
using miteRen.Common.Localization.Shared.Interfaces;
using miteRen.Common.Localization.Services;

namespace GeneratedLocalization.miteRen.Common.Localization;

/// <summary>
/// Every member is virtual, so a subclass or a test double can replace one caption or, by
/// overriding Get, all of them at once. The class has no base type of its own beyond object.
/// </summary>
public class CommonLocalizer
{
    /// <summary>
    /// This is the only state, and it is readonly, so it is fixed for the object's lifetime and
    /// shared by every accessor. The generic argument pins the localizer type to
    /// CommonLocalizationLoader, so a localizer typed for another loader cannot be passed in
    /// without a compile error.
    /// </summary>
    private readonly IZenmerexStringLocalizer<CommonLocalizationLoader> _loc;

    /// <summary>
    /// Takes the localizer ready to use; there is no separate setup step, so lookups can be made as
    /// soon as construction returns.
    /// </summary>
    public CommonLocalizer(IZenmerexStringLocalizer<CommonLocalizationLoader> loc)
    {
        // No null check is made here: a null argument is stored as is, and the failure appears
        // only as a NullReferenceException when Get first reads the indexer.
        _loc = loc;
    }

    /// <summary>
    /// Every accessor ends here. Get passes key and arguments unchanged to the localizer's
    /// two-argument indexer and returns whatever that yields. Because arguments is already an
    /// object[], it is handed on as the same array instance rather than wrapped again. Calling with
    /// no extra values passes an empty array, while passing a literal null passes a null array, not
    /// an array holding null; how the indexer treats either case is decided by the localizer.
    /// </summary>
    public virtual string Get(string key, params object[] arguments) => _loc[key, arguments];

    /// <summary>
    /// Each accessor below has the same shape: its name is "Get" plus the key with the dots
    /// removed, so "Action.Caption.Cancel" becomes GetActionCaptionCancel. Only the string literal
    /// decides what is looked up, so renaming a method changes nothing at run time, while editing
    /// the literal changes which entry is fetched.
    /// </summary>
    public virtual string GetActionCaptionCancel(params object[] arguments) => Get("Action.Caption.Cancel", arguments);
    public virtual string GetActionCaptionConfirm(params object[] arguments) => Get("Action.Caption.Confirm", arguments);
    public virtual string GetActionCaptionNewInvoice(params object[] arguments) => Get("Action.Caption.NewInvoice", arguments);
    public virtual string GetActionGroupGlobal(params object[] arguments) => Get("Action.Group.Global", arguments);
    public virtual string GetActionGroupRegister(params object[] arguments) => Get("Action.Group.Register", arguments);
    /// <summary>
    /// The Buttons group keeps the btn prefix inside the key itself, so the accessor reads
    /// GetButtonsbtnBack. These keys are separate from Action.Caption.Cancel or CommonText.Close,
    /// so the text of one can differ from the others.
    /// </summary>
    public virtual string GetButtonsbtnBack(params object[] arguments) => Get("Buttons.btnBack", arguments);
    public virtual string GetButtonsbtnCancel(params object[] arguments) => Get("Buttons.btnCancel", arguments);
    public virtual string GetButtonsbtnClose(params object[] arguments) => Get("Buttons.btnClose", arguments);
    public virtual string GetButtonsbtnConfirm(params object[] arguments) => Get("Buttons.btnConfirm", arguments);
    /// <summary>
    /// btnConfirmF9 and btnSaveF9 are their own keys next to btnConfirm and btnSave; each variant
    /// is looked up independently, and the caller chooses which one to display.
    /// </summary>
    public virtual string GetButtonsbtnConfirmF9(params object[] arguments) => Get("Buttons.btnConfirmF9", arguments);
    public virtual string GetButtonsbtnContinue(params object[] arguments) => Get("Buttons.btnContinue", arguments);
    public virtual string GetButtonsbtnNext(params object[] arguments) => Get("Buttons.btnNext", arguments);
    public virtual string GetButtonsbtnNo(params object[] arguments) => Get("Buttons.btnNo", arguments);
    public virtual string GetButtonsbtnOk(params object[] arguments) => Get("Buttons.btnOk", arguments);
    public virtual string GetButtonsbtnSave(params object[] arguments) => Get("Buttons.btnSave", arguments);
    public virtual string GetButtonsbtnSaveF9(params object[] arguments) => Get("Buttons.btnSaveF9", arguments);
    public virtual string GetButtonsbtnYes(params object[] arguments) => Get("Buttons.btnYes", arguments);
    /// <summary>
    /// Two confirmation keys live under Buttons, while CommonText.DeleteConfirmation is a third.
    /// Each accessor always reads only its own key, with no fallback from one to another in this
    /// class.
    /// </summary>
    public virtual string GetButtonsDeleteGroupConfirmation(params object[] arguments) => Get("Buttons.DeleteGroupConfirmation", arguments);
    public virtual string GetButtonsDeleteItemConfirmation(params object[] arguments) => Get("Buttons.DeleteItemConfirmation", arguments);
    /// <summary>
    /// Arguments go straight to the localizer for every key, even where the entry may have no
    /// placeholders. Extra values are passed along as they are, and their handling is left to the
    /// localizer.
    /// </summary>
    public virtual string GetCodeTableSearchKey(params object[] arguments) => Get("CodeTableSearch.Key", arguments);
    public virtual string GetCodeTableSearchValue(params object[] arguments) => Get("CodeTableSearch.Value", arguments);
    /// <summary>
    /// The CommonText block, like the whole list, runs in alphabetical order by key, which keeps a
    /// duplicate or absent key easy to spot when a new accessor is added.
    /// </summary>
    public virtual string GetCommonTextAdd(params object[] arguments) => Get("CommonText.Add", arguments);
    public virtual string GetCommonTextClose(params object[] arguments) => Get("CommonText.Close", arguments);
    public virtual string GetCommonTextCode(params object[] arguments) => Get("CommonText.Code", arguments);
    public virtual string GetCommonTextColor(params object[] arguments) => Get("CommonText.Color", arguments);
    public virtual string GetCommonTextCommandActions(params object[] arguments) => Get("CommonText.CommandActions", arguments);
    public virtual string GetCommonTextConfirmation(params object[] arguments) => Get("CommonText.Confirmation", arguments);
    public virtual string GetCommonTextDataValidation(params object[] arguments) => Get("CommonText.DataValidation", arguments);
    public virtual string GetCommonTextDelete(params object[] arguments) => Get("CommonText.Delete", arguments);
    public virtual string GetCommonTextDeleteConfirmation(params object[] arguments) => Get("CommonText.DeleteConfirmation", arguments);
    public virtual string GetCommonTextEdit(params object[] arguments) => Get("CommonText.Edit", arguments);
    public virtual string GetCommonTextEnter(params object[] arguments) => Get("CommonText.Enter", arguments);
    public virtual string GetCommonTextError(params object[] arguments) => Get("CommonText.Error", arguments);
    public virtual string GetCommonTextErrorOnSaving(params object[] arguments) => Get("CommonText.ErrorOnSaving", arguments);
    public virtual string GetCommonTextExport(params object[] arguments) => Get("CommonText.Export", arguments);
    public virtual string GetCommonTextGroup(params object[] arguments) => Get("CommonText.Group", arguments);
    public virtual string GetCommonTextId(params object[] arguments) => Get("CommonText.Id", arguments);
    /// <summary>
    /// ItemOfItems shows the arguments path: GetCommonTextItemOfItems(3, 10) builds the array [3,
    /// 10], calls Get("CommonText.ItemOfItems", [3, 10]) and returns _loc["CommonText.ItemOfItems",
    /// [3, 10]]. Where 3 and 10 appear in the result depends on the stored entry, not on this
    /// class.
    /// </summary>
    public virtual string GetCommonTextItemOfItems(params object[] arguments) => Get("CommonText.ItemOfItems", arguments);
    public virtual string GetCommonTextMainData(params object[] arguments) => Get("CommonText.MainData", arguments);
    /// <summary>
    /// MaxValueError and MinValueError receive their limits only through arguments. This class does
    /// no number formatting, so how a value such as 1.5 is rendered is left to the localizer and
    /// the entry.
    /// </summary>
    public virtual string GetCommonTextMaxValueError(params object[] arguments) => Get("CommonText.MaxValueError", arguments);
    public virtual string GetCommonTextMinValueError(params object[] arguments) => Get("CommonText.MinValueError", arguments);
    public virtual string GetCommonTextMore(params object[] arguments) => Get("CommonText.More", arguments);
    /// <summary>
    /// More and MorePages are separate keys, and neither accessor calls the other, so overriding
    /// one leaves the other untouched.
    /// </summary>
    public virtual string GetCommonTextMorePages(params object[] arguments) => Get("CommonText.MorePages", arguments);
    public virtual string GetCommonTextName(params object[] arguments) => Get("CommonText.Name", arguments);
    public virtual string GetCommonTextNo(params object[] arguments) => Get("CommonText.No", arguments);
    public virtual string GetCommonTextNoData(params object[] arguments) => Get("CommonText.NoData", arguments);
    public virtual string GetCommonTextOff(params object[] arguments) => Get("CommonText.Off", arguments);
    public virtual string GetCommonTextOn(params object[] arguments) => Get("CommonText.On", arguments);
    public virtual string GetCommonTextOpen(params object[] arguments) => Get("CommonText.Open", arguments);
    public virtual string GetCommonTextPage(params object[] arguments) => Get("CommonText.Page", arguments);
    public virtual string GetCommonTextPrice(params object[] arguments) => Get("CommonText.Price", arguments);
    public virtual string GetCommonTextRemove(params object[] arguments) => Get("CommonText.Remove", arguments);
    public virtual string GetCommonTextSearch(params object[] arguments) => Get("CommonText.Search", arguments);
    /// <summary>
    /// Search, Search2 and Search3 are three distinct keys that differ only by a trailing digit,
    /// which is copied into the method name verbatim.
    /// </summary>
    public virtual string GetCommonTextSearch2(params object[] arguments) => Get("CommonText.Search2", arguments);
    public virtual string GetCommonTextSearch3(params object[] arguments) => Get("CommonText.Search3", arguments);
    public virtual string GetCommonTextText(params object[] arguments) => Get("CommonText.Text", arguments);
    public virtual string GetCommonTextUID(params object[] arguments) => Get("CommonText.UID", arguments);
    public virtual string GetCommonTextWarning(params object[] arguments) => Get("CommonText.Warning", arguments);
    public virtual string GetCommonTextYes(params object[] arguments) => Get("CommonText.Yes", arguments);
    /// <summary>
    /// From here on, the first segment changes with each small group (CultureSelector, Device,
    /// Dialog, Email, Exception). The method name still joins every segment of the key in order.
    /// </summary>
    public virtual string GetCultureSelectorChangeLanguage(params object[] arguments) => Get("CultureSelector.ChangeLanguage", arguments);
    public virtual string GetDeviceScannerUnavailable(params object[] arguments) => Get("Device.ScannerUnavailable", arguments);
    public virtual string GetDialogOffline(params object[] arguments) => Get("Dialog.Offline", arguments);
    /// <summary>
    /// Authorization and Authorization1 are distinct entries; the digit is part of the key, not an
    /// index into arguments.
    /// </summary>
    public virtual string GetEmailAuthorization(params object[] arguments) => Get("Email.Authorization", arguments);
    public virtual string GetEmailAuthorization1(params object[] arguments) => Get("Email.Authorization1", arguments);
    public virtual string GetEmailQueue(params object[] arguments) => Get("Email.Queue", arguments);
    public virtual string GetEmailSuccess(params object[] arguments) => Get("Email.Success", arguments);
    /// <summary>
    /// The Exception keys only supply message text. Nothing here throws or references exception
    /// types, so any link between a caught exception and its key is made by the caller.
    /// </summary>
    public virtual string GetExceptionConnectionTimeoutException(params object[] arguments) => Get("Exception.ConnectionTimeoutException", arguments);
    public virtual string GetExceptionConnectionToServerException(params object[] arguments) => Get("Exception.ConnectionToServerException", arguments);
    public virtual string GetExceptionConnectionToServerExceptionTitle(params object[] arguments) => Get("Exception.ConnectionToServerExceptionTitle", arguments);
    public virtual string GetExceptionDataTableSyncOnServerException(params object[] arguments) => Get("Exception.DataTableSyncOnServerException", arguments);
    public virtual string GetExceptionLoginToServerException(params object[] arguments) => Get("Exception.LoginToServerException", arguments);
    public virtual string GetExceptionNoDeliveryNoteReportError(params object[] arguments) => Get("Exception.NoDeliveryNoteReportError", arguments);
    public virtual string GetExceptionNoInternetConnection(params object[] arguments) => Get("Exception.NoInternetConnection", arguments);
    public virtual string GetExceptionNoReportError(params object[] arguments) => Get("Exception.NoReportError", arguments);
    public virtual string GetExceptionTimeExceptionTitle(params object[] arguments) => Get("Exception.TimeExceptionTitle", arguments);
    public virtual string GetExceptionTimeGreaterException(params object[] arguments) => Get("Exception.TimeGreaterException", arguments);
    public virtual string GetExceptionTimeLowerException(params object[] arguments) => Get("Exception.TimeLowerException", arguments);
    public virtual string GetHelpClickHere(params object[] arguments) => Get("Help.ClickHere", arguments);
    public virtual string GetItemServiceCompound(params object[] arguments) => Get("ItemService.Compound", arguments);
    public virtual string GetItemServiceItem(params object[] arguments) => Get("ItemService.Item", arguments);
    public virtual string GetItemServiceService(params object[] arguments) => Get("ItemService.Service", arguments);
    /// <summary>
    /// For Mode, the second segment is numeric, so "Mode.1" yields GetMode1. Numeric segments are
    /// neither parsed nor validated.
    /// </summary>
    public virtual string GetMode1(params object[] arguments) => Get("Mode.1", arguments);
    public virtual string GetMode2(params object[] arguments) => Get("Mode.2", arguments);
    /// <summary>
    /// POSTerminal keeps its capitals from the key; the literal is passed unchanged, with no case
    /// normalisation in this class.
    /// </summary>
    public virtual string GetPOSTerminalConnectionUnsuccessful(params object[] arguments) => Get("POSTerminal.ConnectionUnsuccessful", arguments);
    public virtual string GetPOSTerminalTerminalBusy(params object[] arguments) => Get("POSTerminal.TerminalBusy", arguments);
    /// <summary>
    /// Report.Common keys come in up to four variants: base, Short, Text and ShortText. Each
    /// variant is a separate lookup, so a report can mix them, and this class does not relate one
    /// to another.
    /// </summary>
    public virtual string GetReportCommonPriceWithVAT(params object[] arguments) => Get("Report.Common.PriceWithVAT", arguments);
    public virtual string GetReportCommonPriceWithVATShort(params object[] arguments) => Get("Report.Common.PriceWithVATShort", arguments);
    public virtual string GetReportCommonPriceWithVATShortText(params object[] arguments) => Get("Report.Common.PriceWithVATShortText", arguments);
    public virtual string GetReportCommonPriceWithVATText(params object[] arguments) => Get("Report.Common.PriceWithVATText", arguments);
    public virtual string GetReportCommonReturnFee(params object[] arguments) => Get("Report.Common.ReturnFee", arguments);
    public virtual string GetReportCommonVAT(params object[] arguments) => Get("Report.Common.VAT", arguments);
    public virtual string GetReportCommonVATAmount(params object[] arguments) => Get("Report.Common.VATAmount", arguments);
    public virtual string GetReportCommonVATAmountShort(params object[] arguments) => Get("Report.Common.VATAmountShort", arguments);
    public virtual string GetReportCommonVATAmountShortText(params object[] arguments) => Get("Report.Common.VATAmountShortText", arguments);
    public virtual string GetReportCommonVATAmountText(params object[] arguments) => Get("Report.Common.VATAmountText", arguments);
    public virtual string GetReportCommonVATBase(params object[] arguments) => Get("Report.Common.VATBase", arguments);
    public virtual string GetReportCommonVATBaseText(params object[] arguments) => Get("Report.Common.VATBaseText", arguments);
    public virtual string GetReportCommonVATText(params object[] arguments) => Get("Report.Common.VATText", arguments);
    /// <summary>
    /// DefaultFooter, DefaultTaxNum and DefaultVATID sit directly under Report rather than under
    /// Report.Common. Their keys therefore have two segments, and their accessor names follow from
    /// that.
    /// </summary>
    public virtual string GetReportDefaultFooter(params object[] arguments) => Get("Report.DefaultFooter", arguments);
    public virtual string GetReportDefaultTaxNum(params object[] arguments) => Get("Report.DefaultTaxNum", arguments);
    public virtual string GetReportDefaultVATID(params object[] arguments) => Get("Report.DefaultVATID", arguments);
    /// <summary>
    /// Keys may contain digits and lowercase letters mid-segment, as in Clause76a.
    /// GetReportDeliveryNoteClause76a is formed by plain concatenation with no case change.
    /// </summary>
    public virtual string GetReportDeliveryNoteClause76a(params object[] arguments) => Get("Report.DeliveryNote.Clause76a", arguments);
    public virtual string GetReportDeliveryNoteClause76aFooter(params object[] arguments) => Get("Report.DeliveryNote.Clause76aFooter", arguments);
    public virtual string GetReportDeliveryNoteClause76aItem(params object[] arguments) => Get("Report.DeliveryNote.Clause76aItem", arguments);
    public virtual string GetReportDeliveryNoteTitle(params object[] arguments) => Get("Report.DeliveryNote.Title", arguments);
    public virtual string GetReportDeliveryNoteTitleText(params object[] arguments) => Get("Report.DeliveryNote.TitleText", arguments);
    /// <summary>
    /// Report.Invoice is the largest group. As elsewhere, each accessor is a one-line forward, so a
    /// new invoice label means one new line here carrying the exact key literal.
    /// </summary>
    public virtual string GetReportInvoiceAmount(params object[] arguments) => Get("Report.Invoice.Amount", arguments);
    public virtual string GetReportInvoiceApproved(params object[] arguments) => Get("Report.Invoice.Approved", arguments);
    public virtual string GetReportInvoiceBatchNumber(params object[] arguments) => Get("Report.Invoice.BatchNumber", arguments);
    public virtual string GetReportInvoiceBuyer(params object[] arguments) => Get("Report.Invoice.Buyer", arguments);
    public virtual string GetReportInvoiceCashier(params object[] arguments) => Get("Report.Invoice.Cashier", arguments);
    public virtual string GetReportInvoiceCashierText(params object[] arguments) => Get("Report.Invoice.CashierText", arguments);
    public virtual string GetReportInvoiceCode(params object[] arguments) => Get("Report.Invoice.Code", arguments);
    public virtual string GetReportInvoiceCommissionClause(params object[] arguments) => Get("Report.Invoice.CommissionClause", arguments);
    public virtual string GetReportInvoiceCopy(params object[] arguments) => Get("Report.Invoice.Copy", arguments);
    public virtual string GetReportInvoiceDate(params object[] arguments) => Get("Report.Invoice.Date", arguments);
    public virtual string GetReportInvoiceDemo(params object[] arguments) => Get("Report.Invoice.Demo", arguments);
    public virtual string GetReportInvoiceDiscount(params object[] arguments) => Get("Report.Invoice.Discount", arguments);
    public virtual string GetReportInvoiceDiscountText(params object[] arguments) => Get("Report.Invoice.DiscountText", arguments);
    public virtual string GetReportInvoiceEOR(params object[] arguments) => Get("Report.Invoice.EOR", arguments);
    public virtual string GetReportInvoiceForPayment(params object[] arguments) => Get("Report.Invoice.ForPayment", arguments);
    public virtual string GetReportInvoiceFreeItems(params object[] arguments) => Get("Report.Invoice.FreeItems", arguments);
    public virtual string GetReportInvoiceHour(params object[] arguments) => Get("Report.Invoice.Hour", arguments);
    /// <summary>
    /// The name repeats Invoice because the key's last segment is InvoiceVoid inside the Invoice
    /// group; names are never shortened.
    /// </summary>
    public virtual string GetReportInvoiceInvoiceVoid(params object[] arguments) => Get("Report.Invoice.InvoiceVoid", arguments);
    public virtual string GetReportInvoiceInvoiceVoidText(params object[] arguments) => Get("Report.Invoice.InvoiceVoidText", arguments);
    /// <summary>
    /// In each LoyalityPoints accessor, only the literal has to match the stored entry. The
    /// accessor name can be renamed without changing the lookup, but editing the literal changes
    /// which entry is read.
    /// </summary>
    public virtual string GetReportInvoiceLoyalityPointsAfter(params object[] arguments) => Get("Report.Invoice.LoyalityPointsAfter", arguments);
    public virtual string GetReportInvoiceLoyalityPointsBefore(params object[] arguments) => Get("Report.Invoice.LoyalityPointsBefore", arguments);
    public virtual string GetReportInvoiceLoyalityPointsNew(params object[] arguments) => Get("Report.Invoice.LoyalityPointsNew", arguments);
    public virtual string GetReportInvoiceLoyalityPointsNotPossible(params object[] arguments) => Get("Report.Invoice.LoyalityPointsNotPossible", arguments);
    public virtual string GetReportInvoicePaymentMethod(params object[] arguments) => Get("Report.Invoice.PaymentMethod", arguments);
    public virtual string GetReportInvoicePaymentMethodShort(params object[] arguments) => Get("Report.Invoice.PaymentMethodShort", arguments);
    public virtual string GetReportInvoicePaymentMethodText(params object[] arguments) => Get("Report.Invoice.PaymentMethodText", arguments);
    public virtual string GetReportInvoicePaymentMethodTextShort(params object[] arguments) => Get("Report.Invoice.PaymentMethodTextShort", arguments);
    /// <summary>
    /// The returned text depends only on the literal "Report.Invoice.RecepitId"; the method name
    /// plays no part in the lookup.
    /// </summary>
    public virtual string GetReportInvoiceRecepitId(params object[] arguments) => Get("Report.Invoice.RecepitId", arguments);
    public virtual string GetReportInvoiceRejected(params object[] arguments) => Get("Report.Invoice.Rejected", arguments);
    public virtual string GetReportInvoiceSignature(params object[] arguments) => Get("Report.Invoice.Signature", arguments);
    public virtual string GetReportInvoiceTaxNumber(params object[] arguments) => Get("Report.Invoice.TaxNumber", arguments);
    public virtual string GetReportInvoiceTitle(params object[] arguments) => Get("Report.Invoice.Title", arguments);
    public virtual string GetReportInvoiceTitleText(params object[] arguments) => Get("Report.Invoice.TitleText", arguments);
    public virtual string GetReportInvoiceTotal(params object[] arguments) => Get("Report.Invoice.Total", arguments);
    public virtual string GetReportInvoiceTotalText(params object[] arguments) => Get("Report.Invoice.TotalText", arguments);
    public virtual string GetReportInvoiceTotalVAT(params object[] arguments) => Get("Report.Invoice.TotalVAT", arguments);
    public virtual string GetReportInvoiceTotalVATText(params object[] arguments) => Get("Report.Invoice.TotalVATText", arguments);
    public virtual string GetReportInvoiceTotalWithoutVAT(params object[] arguments) => Get("Report.Invoice.TotalWithoutVAT", arguments);
    public virtual string GetReportInvoiceTotalWithoutVATText(params object[] arguments) => Get("Report.Invoice.TotalWithoutVATText", arguments);
    public virtual string GetReportInvoiceValueWithoutDiscount(params object[] arguments) => Get("Report.Invoice.ValueWithoutDiscount", arguments);
    public virtual string GetReportInvoiceValueWithoutDiscountText(params object[] arguments) => Get("Report.Invoice.ValueWithoutDiscountText", arguments);
    public virtual string GetReportInvoiceVATId(params object[] arguments) => Get("Report.Invoice.VATId", arguments);
    public virtual string GetReportInvoiceZOI(params object[] arguments) => Get("Report.Invoice.ZOI", arguments);
    public virtual string GetReportIssueNoteTitle(params object[] arguments) => Get("Report.IssueNote.Title", arguments);
    public virtual string GetReportIssueNoteTitleText(params object[] arguments) => Get("Report.IssueNote.TitleText", arguments);
    public virtual string GetReportItemCode(params object[] arguments) => Get("Report.ItemCode", arguments);
    public virtual string GetReportItemLabelsDescription(params object[] arguments) => Get("Report.ItemLabels.Description", arguments);
    public virtual string GetReportItemName(params object[] arguments) => Get("Report.ItemName", arguments);
    public virtual string GetReportPrice(params object[] arguments) => Get("Report.Price", arguments);
    public virtual string GetReportQuantity(params object[] arguments) => Get("Report.Quantity", arguments);
    public virtual string GetReportQuantityShort(params object[] arguments) => Get("Report.QuantityShort", arguments);
    /// <summary>
    /// Report.RegisterFinish keys have up to five segments, for example
    /// Report.RegisterFinish.AdvanceVATSummary.Number. All segments are joined into the name, which
    /// is why these accessors are the longest.
    /// </summary>
    public virtual string GetReportRegisterFinishAdvanceVATSummaryNumber(params object[] arguments) => Get("Report.RegisterFinish.AdvanceVATSummary.Number", arguments);
    public virtual string GetReportRegisterFinishAdvanceVATSummarySpecification(params object[] arguments) => Get("Report.RegisterFinish.AdvanceVATSummary.Specification", arguments);
    public virtual string GetReportRegisterFinishAdvanceVATSummaryVATRate(params object[] arguments) => Get("Report.RegisterFinish.AdvanceVATSummary.VATRate", arguments);
    public virtual string GetReportRegisterFinishCommonTotal(params object[] arguments) => Get("Report.RegisterFinish.Common.Total", arguments);
    public virtual string GetReportRegisterFinishCommonVAT(params object[] arguments) => Get("Report.RegisterFinish.Common.VAT", arguments);
    public virtual string GetReportRegisterFinishCommonWithoutVAT(params object[] arguments) => Get("Report.RegisterFinish.Common.WithoutVAT", arguments);
    public virtual string GetReportRegisterFinishCommonWithVAT(params object[] arguments) => Get("Report.RegisterFinish.Common.WithVAT", arguments);
    /// <summary>
    /// The Day sub-block parallels several later keys with an extra Day segment.
    /// Report.RegisterFinish.Day.VATSummary.Number and Report.RegisterFinish.VATSummary.Number are
    /// two different entries, reached through two different accessors.
    /// </summary>
    public virtual string GetReportRegisterFinishDayInvoicesHour(params object[] arguments) => Get("Report.RegisterFinish.Day.Invoices.Hour", arguments);
    public virtual string GetReportRegisterFinishDayInvoicesNumber(params object[] arguments) => Get("Report.RegisterFinish.Day.Invoices.Number", arguments);
    public virtual string GetReportRegisterFinishDayPaymentSummaryCashSpecification(params object[] arguments) => Get("Report.RegisterFinish.Day.PaymentSummary.CashSpecification", arguments);
    public virtual string GetReportRegisterFinishDayVATSummaryByVATRates(params object[] arguments) => Get("Report.RegisterFinish.Day.VATSummary.ByVATRates", arguments);
    public virtual string GetReportRegisterFinishDayVATSummaryNumber(params object[] arguments) => Get("Report.RegisterFinish.Day.VATSummary.Number", arguments);
    public virtual string GetReportRegisterFinishDayVATSummaryVATRate(params object[] arguments) => Get("Report.RegisterFinish.Day.VATSummary.VATRate", arguments);
    public virtual string GetReportRegisterFinishHeaderDate(params object[] arguments) => Get("Report.RegisterFinish.Header.Date", arguments);
    public virtual string GetReportRegisterFinishHeaderForCashier(params object[] arguments) => Get("Report.RegisterFinish.Header.ForCashier", arguments);
    public virtual string GetReportRegisterFinishHeaderFromDate(params object[] arguments) => Get("Report.RegisterFinish.Header.FromDate", arguments);
    public virtual string GetReportRegisterFinishHeaderInvoiceOverview(params object[] arguments) => Get("Report.RegisterFinish.Header.InvoiceOverview", arguments);
    public virtual string GetReportRegisterFinishHeaderToDate(params object[] arguments) => Get("Report.RegisterFinish.Header.ToDate", arguments);
    public virtual string GetReportRegisterFinishOpenAdvancesAdvanceNumber(params object[] arguments) => Get("Report.RegisterFinish.OpenAdvances.AdvanceNumber", arguments);
    public virtual string GetReportRegisterFinishOpenAdvancesAvailable(params object[] arguments) => Get("Report.RegisterFinish.OpenAdvances.Available", arguments);
    public virtual string GetReportRegisterFinishOpenAdvancesBuyer(params object[] arguments) => Get("Report.RegisterFinish.OpenAdvances.Buyer", arguments);
    public virtual string GetReportRegisterFinishOpenAdvancesItem(params object[] arguments) => Get("Report.RegisterFinish.OpenAdvances.Item", arguments);
    public virtual string GetReportRegisterFinishOpenAdvancesSold(params object[] arguments) => Get("Report.RegisterFinish.OpenAdvances.Sold", arguments);
    public virtual string GetReportRegisterFinishOpenAdvancesSpecification(params object[] arguments) => Get("Report.RegisterFinish.OpenAdvances.Specification", arguments);
    public virtual string GetReportRegisterFinishOpenAdvancesUsed(params object[] arguments) => Get("Report.RegisterFinish.OpenAdvances.Used", arguments);
    /// <summary>
    /// This matches the Day.PaymentSummary.CashSpecification accessor above except for the Day
    /// segment. The two are looked up independently and may return different text.
    /// </summary>
    public virtual string GetReportRegisterFinishPaymentSummaryCashSpecification(params object[] arguments) => Get("Report.RegisterFinish.PaymentSummary.CashSpecification", arguments);
    /// <summary>
    /// The RecievedAdvances keys, including the final segment Recieved, are passed exactly as
    /// written, and each accessor name follows its literal letter for letter.
    /// </summary>
    public virtual string GetReportRegisterFinishRecievedAdvancesAdvanceNumber(params object[] arguments) => Get("Report.RegisterFinish.RecievedAdvances.AdvanceNumber", arguments);
    public virtual string GetReportRegisterFinishRecievedAdvancesBuyer(params object[] arguments) => Get("Report.RegisterFinish.RecievedAdvances.Buyer", arguments);
    public virtual string GetReportRegisterFinishRecievedAdvancesItem(params object[] arguments) => Get("Report.RegisterFinish.RecievedAdvances.Item", arguments);
    public virtual string GetReportRegisterFinishRecievedAdvancesRecieved(params object[] arguments) => Get("Report.RegisterFinish.RecievedAdvances.Recieved", arguments);
    public virtual string GetReportRegisterFinishRecievedAdvancesSpecification(params object[] arguments) => Get("Report.RegisterFinish.RecievedAdvances.Specification", arguments);
    public virtual string GetReportRegisterFinishRecievedAdvancesVATPercentage(params object[] arguments) => Get("Report.RegisterFinish.RecievedAdvances.VATPercentage", arguments);
    /// <summary>
    /// UtilizedAdvances has its own prefix, like OpenAdvances and RecievedAdvances. Shared trailing
    /// segments such as Buyer or Item do not make the keys shared.
    /// </summary>
    public virtual string GetReportRegisterFinishUtilizedAdvancesAdvanceNumber(params object[] arguments) => Get("Report.RegisterFinish.UtilizedAdvances.AdvanceNumber", arguments);
    public virtual string GetReportRegisterFinishUtilizedAdvancesBuyer(params object[] arguments) => Get("Report.RegisterFinish.UtilizedAdvances.Buyer", arguments);
    public virtual string GetReportRegisterFinishUtilizedAdvancesItem(params object[] arguments) => Get("Report.RegisterFinish.UtilizedAdvances.Item", arguments);
    public virtual string GetReportRegisterFinishUtilizedAdvancesSpecification(params object[] arguments) => Get("Report.RegisterFinish.UtilizedAdvances.Specification", arguments);
    public virtual string GetReportRegisterFinishUtilizedAdvancesUsed(params object[] arguments) => Get("Report.RegisterFinish.UtilizedAdvances.Used", arguments);
    public virtual string GetReportRegisterFinishUtilizedAdvancesVATPercentage(params object[] arguments) => Get("Report.RegisterFinish.UtilizedAdvances.VATPercentage", arguments);
    /// <summary>
    /// These three VATSummary keys lack the Day segment and are the counterparts of the
    /// Day.VATSummary accessors above.
    /// </summary>
    public virtual string GetReportRegisterFinishVATSummaryByVATRates(params object[] arguments) => Get("Report.RegisterFinish.VATSummary.ByVATRates", arguments);
    public virtual string GetReportRegisterFinishVATSummaryNumber(params object[] arguments) => Get("Report.RegisterFinish.VATSummary.Number", arguments);
    public virtual string GetReportRegisterFinishVATSummaryVATRate(params object[] arguments) => Get("Report.RegisterFinish.VATSummary.VATRate", arguments);
    /// <summary>
    /// Report.Unit and Report.Value are two-segment keys like Report.Price and Report.Quantity,
    /// outside any sub-group.
    /// </summary>
    public virtual string GetReportUnit(params object[] arguments) => Get("Report.Unit", arguments);
    public virtual string GetReportValue(params object[] arguments) => Get("Report.Value", arguments);
    /// <summary>
    /// The TileEditor keys are fetched like any caption, including required-field messages such as
    /// GroupNameRequired. Whatever decides when to show them lives with the caller.
    /// </summary>
    public virtual string GetTileEditorAddAutomaticGroups(params object[] arguments) => Get("TileEditor.AddAutomaticGroups", arguments);
    public virtual string GetTileEditorAddFirstGroup(params object[] arguments) => Get("TileEditor.AddFirstGroup", arguments);
    public virtual string GetTileEditorAddItems(params object[] arguments) => Get("TileEditor.AddItems", arguments);
    public virtual string GetTileEditorAddManualGroup(params object[] arguments) => Get("TileEditor.AddManualGroup", arguments);
    public virtual string GetTileEditorClearColor(params object[] arguments) => Get("TileEditor.ClearColor", arguments);
    public virtual string GetTileEditorDeleteGroup(params object[] arguments) => Get("TileEditor.DeleteGroup", arguments);
    public virtual string GetTileEditorDeleteItem(params object[] arguments) => Get("TileEditor.DeleteItem", arguments);
    public virtual string GetTileEditorDrag(params object[] arguments) => Get("TileEditor.Drag", arguments);
    public virtual string GetTileEditorEditGroup(params object[] arguments) => Get("TileEditor.EditGroup", arguments);
    public virtual string GetTileEditorEditItem(params object[] arguments) => Get("TileEditor.EditItem", arguments);
    public virtual string GetTileEditorEditItemColor(params object[] arguments) => Get("TileEditor.EditItemColor", arguments);
    public virtual string GetTileEditorGroupColor(params object[] arguments) => Get("TileEditor.GroupColor", arguments);
    public virtual string GetTileEditorGroupColorRequired(params object[] arguments) => Get("TileEditor.GroupColorRequired", arguments);
    public virtual string GetTileEditorGroupNameRequired(params object[] arguments) => Get("TileEditor.GroupNameRequired", arguments);
    public virtual string GetTileEditorGroupNavigation(params object[] arguments) => Get("TileEditor.GroupNavigation", arguments);
    public virtual string GetTileEditorMoveGroupLeft(params object[] arguments) => Get("TileEditor.MoveGroupLeft", arguments);
    public virtual string GetTileEditorMoveGroupRight(params object[] arguments) => Get("TileEditor.MoveGroupRight", arguments);
    public virtual string GetTileEditorMoveItemLeft(params object[] arguments) => Get("TileEditor.MoveItemLeft", arguments);
    public virtual string GetTileEditorMoveItemRight(params object[] arguments) => Get("TileEditor.MoveItemRight", arguments);
    public virtual string GetTileEditorMoveToGroup(params object[] arguments) => Get("TileEditor.MoveToGroup", arguments);
    public virtual string GetTileEditorNavigationMode(params object[] arguments) => Get("TileEditor.NavigationMode", arguments);
    public virtual string GetTileEditorNoSelectedItems(params object[] arguments) => Get("TileEditor.NoSelectedItems", arguments);
    public virtual string GetTileEditorOptional(params object[] arguments) => Get("TileEditor.Optional", arguments);
    public virtual string GetTileEditorRemoveSelectedItem(params object[] arguments) => Get("TileEditor.RemoveSelectedItem", arguments);
    public virtual string GetTileEditorSelectedItems(params object[] arguments) => Get("TileEditor.SelectedItems", arguments);
    public virtual string GetTileEditorTabbedNavigation(params object[] arguments) => Get("TileEditor.TabbedNavigation", arguments);
    /// <summary>
    /// TileGrid.Auto, Grid and Manual are three separate entries; nothing here maps them to an enum
    /// or mode value.
    /// </summary>
    public virtual string GetTileGridAuto(params object[] arguments) => Get("TileGrid.Auto", arguments);
    public virtual string GetTileGridGrid(params object[] arguments) => Get("TileGrid.Grid", arguments);
    public virtual string GetTileGridManual(params object[] arguments) => Get("TileGrid.Manual", arguments);
    /// <summary>
    /// The list ends with the Update keys. A key added later should keep the alphabetical order and
    /// the naming rule used throughout: Get plus the key's segments joined.
    /// </summary>
    public virtual string GetUpdateDownloading(params object[] arguments) => Get("Update.Downloading", arguments);
    public virtual string GetUpdateTitle(params object[] arguments) => Get("Update.Title", arguments);
}
