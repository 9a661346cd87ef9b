/*
 * Supplies one accessor per localization key in the DeliveryNotes, DeviceRegistration and Dialogs
 * groups, as members of the partial ClientLocalizer class. Every accessor has the same shape: it
 * passes a fixed dotted key and the caller's params array to Get, then returns Get's string
 * unchanged, adding no logic of its own. Each C# method name is its key with the dots removed, so
 * a call site can be traced back to its resource key. None of these members hold state, so they
 * can be called in any order and any number of times.
 */
using Microsoft.Extensions.Localization;

namespace GeneratedLocalization.miteRen.Infrastructure.Client
{
    /// <summary>
    /// Client-Side Localizer
    /// </summary>
    public partial class ClientLocalizer
    {
        /// <summary>
        /// Passes the key DeliveryNotes.DeliveryNote.ExtendedItemInfo.Quantity and the arguments
        /// array to Get. With no arguments, C# supplies an empty array, so Get receives a
        /// zero-length array rather than null. An explicit null argument, as in
        /// GetDeliveryNotesDeliveryNoteExtendedItemInfoQuantity(null), binds to the array parameter
        /// itself, so Get receives a null array instead.
        /// </summary>
        public virtual string GetDeliveryNotesDeliveryNoteExtendedItemInfoQuantity(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.ExtendedItemInfo.Quantity", arguments);
        /// <summary>
        /// The ExtendedItemInfo keys from Quantity down to VATPercentage share one three-segment
        /// prefix and differ only in the last segment. Their method names share the matching
        /// prefix, so each one's key can be read straight off its name.
        /// </summary>
        public virtual string GetDeliveryNotesDeliveryNoteExtendedItemInfoQuantityConversion(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.ExtendedItemInfo.QuantityConversion", arguments);
        /// <summary>
        /// Because the method is virtual, a derived localizer can override the lookup for this
        /// single key, for example to return fixed text in a test, without touching any other
        /// accessor.
        /// </summary>
        public virtual string GetDeliveryNotesDeliveryNoteExtendedItemInfoSeries(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.ExtendedItemInfo.Series", arguments);
        /// <summary>
        /// A caller that passes its own object[] has that array forwarded as arguments, not wrapped
        /// in another array. GetDeliveryNotesDeliveryNoteExtendedItemInfoSettlement(new object[] {
        /// 5, "kg" }) hands Get the same two-element array as passing 5 and "kg" separately.
        /// </summary>
        public virtual string GetDeliveryNotesDeliveryNoteExtendedItemInfoSettlement(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.ExtendedItemInfo.Settlement", arguments);
        /// <summary>
        /// No count or type of arguments is checked here. Any number, including zero, is forwarded
        /// as given, so matching the arguments to the resolved text is left to Get and the caller.
        /// </summary>
        public virtual string GetDeliveryNotesDeliveryNoteExtendedItemInfoUnit(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.ExtendedItemInfo.Unit", arguments);
        /// <summary>
        /// A string[] is not wrapped either, because string[] converts to object[] through array
        /// covariance. Passing new[] { "a", "b" } gives Get two elements, not one element holding
        /// the array. To pass an array as a single argument, cast it to object first.
        /// </summary>
        public virtual string GetDeliveryNotesDeliveryNoteExtendedItemInfoValue(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.ExtendedItemInfo.Value", arguments);
        /// <summary>
        /// Keys keep their casing and spelling exactly as written. ValueVAT, VAT, VATID and
        /// VATPercentage are four distinct keys, and each method name copies its key's casing.
        /// </summary>
        public virtual string GetDeliveryNotesDeliveryNoteExtendedItemInfoValueVAT(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.ExtendedItemInfo.ValueVAT", arguments);
        public virtual string GetDeliveryNotesDeliveryNoteExtendedItemInfoVAT(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.ExtendedItemInfo.VAT", arguments);
        public virtual string GetDeliveryNotesDeliveryNoteExtendedItemInfoVATID(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.ExtendedItemInfo.VATID", arguments);
        /// <summary>
        /// The key ends in VATID76a and is a separate entry from VATID just above. If either the
        /// key or the method name is renamed, the suffix must stay identical in both, or the name
        /// and the key drift apart.
        /// </summary>
        public virtual string GetDeliveryNotesDeliveryNoteExtendedItemInfoVATID76a(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.ExtendedItemInfo.VATID76a", arguments);
        public virtual string GetDeliveryNotesDeliveryNoteExtendedItemInfoVATPercentage(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.ExtendedItemInfo.VATPercentage", arguments);
        /// <summary>
        /// From here the keys drop the ExtendedItemInfo level and sit directly under
        /// DeliveryNotes.DeliveryNote, one segment shallower. The method names are one word shorter
        /// to match.
        /// </summary>
        public virtual string GetDeliveryNotesDeliveryNoteFinished(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.Finished", arguments);
        public virtual string GetDeliveryNotesDeliveryNoteHead(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.Head", arguments);
        public virtual string GetDeliveryNotesDeliveryNoteInvoiceBook(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.InvoiceBook", arguments);
        public virtual string GetDeliveryNotesDeliveryNoteInvoicedEdit(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.InvoicedEdit", arguments);
        /// <summary>
        /// InvoicedEdit and InvoicedEdit2 are separate keys with separate accessors. The trailing 2
        /// belongs to the key, so each method reaches only its own entry.
        /// </summary>
        public virtual string GetDeliveryNotesDeliveryNoteInvoicedEdit2(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.InvoicedEdit2", arguments);
        public virtual string GetDeliveryNotesDeliveryNoteItems(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.Items", arguments);
        public virtual string GetDeliveryNotesDeliveryNoteLegalPersonError(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.LegalPersonError", arguments);
        public virtual string GetDeliveryNotesDeliveryNoteLegalPersonId(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.LegalPersonId", arguments);
        /// <summary>
        /// Nothing is cached in this accessor. Each call goes back through Get with the same key,
        /// so repeated calls return whatever Get resolves at that moment.
        /// </summary>
        public virtual string GetDeliveryNotesDeliveryNoteMultipleDiscountsFound(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.MultipleDiscountsFound", arguments);
        public virtual string GetDeliveryNotesDeliveryNoteNew(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.New", arguments);
        public virtual string GetDeliveryNotesDeliveryNoteNoItemsError(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.NoItemsError", arguments);
        public virtual string GetDeliveryNotesDeliveryNoteNoSelectedDeliveryNote(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.NoSelectedDeliveryNote", arguments);
        public virtual string GetDeliveryNotesDeliveryNoteOrderBook(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.OrderBook", arguments);
        public virtual string GetDeliveryNotesDeliveryNoteOrderBookError(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.OrderBookError", arguments);
        public virtual string GetDeliveryNotesDeliveryNotePayerId(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.PayerId", arguments);
        public virtual string GetDeliveryNotesDeliveryNotePaymentDue(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.PaymentDue", arguments);
        public virtual string GetDeliveryNotesDeliveryNotePaymentInDays(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.PaymentInDays", arguments);
        public virtual string GetDeliveryNotesDeliveryNotePaymentMethodError(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.PaymentMethodError", arguments);
        public virtual string GetDeliveryNotesDeliveryNotePaymentMethodType(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.PaymentMethodType", arguments);
        /// <summary>
        /// A deeper key such as DeliveryNotes.DeliveryNote.PriceCalculation.Title is flattened by
        /// dropping every dot, giving DeliveryNotesDeliveryNotePriceCalculationTitle. Two keys that
        /// differ only in where their dots fall would therefore need the same method name, which C#
        /// rejects as a duplicate member.
        /// </summary>
        public virtual string GetDeliveryNotesDeliveryNotePriceCalculationTitle(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.PriceCalculation.Title", arguments);
        public virtual string GetDeliveryNotesDeliveryNotePriceCalculationTooltip(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.PriceCalculation.Tooltip", arguments);
        public virtual string GetDeliveryNotesDeliveryNotePriceCalculationWithoutVAT(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.PriceCalculation.WithoutVAT", arguments);
        public virtual string GetDeliveryNotesDeliveryNotePriceCalculationWithVAT(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.PriceCalculation.WithVAT", arguments);
        public virtual string GetDeliveryNotesDeliveryNotePriceSegment(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.PriceSegment", arguments);
        public virtual string GetDeliveryNotesDeliveryNotePrint(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.Print", arguments);
        public virtual string GetDeliveryNotesDeliveryNoteQuantityZeroError(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.QuantityZeroError", arguments);
        public virtual string GetDeliveryNotesDeliveryNoteReturnTitle(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.ReturnTitle", arguments);
        /// <summary>
        /// The Shop keys add a fourth segment under DeliveryNote, and Address, Name, Name2, Post
        /// and Title all follow the same flattening into the method names.
        /// </summary>
        public virtual string GetDeliveryNotesDeliveryNoteShopAddress(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.Shop.Address", arguments);
        public virtual string GetDeliveryNotesDeliveryNoteShopName(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.Shop.Name", arguments);
        /// <summary>
        /// Name2 is its own key next to Name, so switching a call between these two methods changes
        /// which entry Get looks up.
        /// </summary>
        public virtual string GetDeliveryNotesDeliveryNoteShopName2(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.Shop.Name2", arguments);
        public virtual string GetDeliveryNotesDeliveryNoteShopPost(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.Shop.Post", arguments);
        public virtual string GetDeliveryNotesDeliveryNoteShopTitle(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.Shop.Title", arguments);
        public virtual string GetDeliveryNotesDeliveryNoteText(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.Text", arguments);
        public virtual string GetDeliveryNotesDeliveryNoteTexts(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.Texts", arguments);
        public virtual string GetDeliveryNotesDeliveryNoteTitle(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.Title", arguments);
        public virtual string GetDeliveryNotesDeliveryNoteTransactionType(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.TransactionType", arguments);
        public virtual string GetDeliveryNotesDeliveryNoteTransactionTypeNotAllowed(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.TransactionTypeNotAllowed", arguments);
        public virtual string GetDeliveryNotesDeliveryNoteValue(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.Value", arguments);
        public virtual string GetDeliveryNotesDeliveryNoteVAT(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.VAT", arguments);
        public virtual string GetDeliveryNotesDeliveryNoteWarehouse(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.Warehouse", arguments);
        public virtual string GetDeliveryNotesDeliveryNoteWithoutVAT(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.WithoutVAT", arguments);
        public virtual string GetDeliveryNotesDeliveryNoteWithVAT(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.WithVAT", arguments);
        public virtual string GetDeliveryNotesDeliveryNoteWorkOrder(params object[] arguments) => Get("DeliveryNotes.DeliveryNote.WorkOrder", arguments);
        /// <summary>
        /// DeliveryNotes.Discard sits directly under the group root, beside the DeliveryNote,
        /// Drafts, Error, Issued and Print subgroups. Its method name is therefore shorter than
        /// those of the nested keys.
        /// </summary>
        public virtual string GetDeliveryNotesDiscard(params object[] arguments) => Get("DeliveryNotes.Discard", arguments);
        public virtual string GetDeliveryNotesDiscardChanges(params object[] arguments) => Get("DeliveryNotes.DiscardChanges", arguments);
        /// <summary>
        /// The Drafts keys form a subgroup of seven, from Continue to Search, each reached through
        /// the DeliveryNotesDrafts prefix in its method name.
        /// </summary>
        public virtual string GetDeliveryNotesDraftsContinue(params object[] arguments) => Get("DeliveryNotes.Drafts.Continue", arguments);
        public virtual string GetDeliveryNotesDraftsDiscard(params object[] arguments) => Get("DeliveryNotes.Drafts.Discard", arguments);
        /// <summary>
        /// DiscardDeliveryNote and DiscardQuestion here are distinct from DeliveryNotes.Discard and
        /// DeliveryNotes.DiscardChanges above. Words in a method name alone do not identify its
        /// key; the prefix does.
        /// </summary>
        public virtual string GetDeliveryNotesDraftsDiscardDeliveryNote(params object[] arguments) => Get("DeliveryNotes.Drafts.DiscardDeliveryNote", arguments);
        public virtual string GetDeliveryNotesDraftsDiscardQuestion(params object[] arguments) => Get("DeliveryNotes.Drafts.DiscardQuestion", arguments);
        public virtual string GetDeliveryNotesDraftsNew(params object[] arguments) => Get("DeliveryNotes.Drafts.New", arguments);
        public virtual string GetDeliveryNotesDraftsOpen(params object[] arguments) => Get("DeliveryNotes.Drafts.Open", arguments);
        public virtual string GetDeliveryNotesDraftsSearch(params object[] arguments) => Get("DeliveryNotes.Drafts.Search", arguments);
        /// <summary>
        /// DeliveryNotes.Error.Finish and DeliveryNotes.Finish differ only by the Error segment,
        /// and their method names differ only by the word Error. Choose between them by the full
        /// key.
        /// </summary>
        public virtual string GetDeliveryNotesErrorFinish(params object[] arguments) => Get("DeliveryNotes.Error.Finish", arguments);
        public virtual string GetDeliveryNotesErrorSave(params object[] arguments) => Get("DeliveryNotes.Error.Save", arguments);
        public virtual string GetDeliveryNotesFinish(params object[] arguments) => Get("DeliveryNotes.Finish", arguments);
        /// <summary>
        /// The Issued subgroup is the largest under DeliveryNotes, running from Amount to Year. All
        /// of its keys are one segment below DeliveryNotes.Issued.
        /// </summary>
        public virtual string GetDeliveryNotesIssuedAmount(params object[] arguments) => Get("DeliveryNotes.Issued.Amount", arguments);
        public virtual string GetDeliveryNotesIssuedAmountWithoutVAT(params object[] arguments) => Get("DeliveryNotes.Issued.AmountWithoutVAT", arguments);
        public virtual string GetDeliveryNotesIssuedCopyDeliveryNote(params object[] arguments) => Get("DeliveryNotes.Issued.CopyDeliveryNote", arguments);
        /// <summary>
        /// CopyDeliveryNoteA4 and SendEmailA4 are separate keys from their counterparts without A4,
        /// each with its own accessor.
        /// </summary>
        public virtual string GetDeliveryNotesIssuedCopyDeliveryNoteA4(params object[] arguments) => Get("DeliveryNotes.Issued.CopyDeliveryNoteA4", arguments);
        public virtual string GetDeliveryNotesIssuedCopyPrompt(params object[] arguments) => Get("DeliveryNotes.Issued.CopyPrompt", arguments);
        public virtual string GetDeliveryNotesIssuedCopyToPdf(params object[] arguments) => Get("DeliveryNotes.Issued.CopyToPdf", arguments);
        public virtual string GetDeliveryNotesIssuedCustomer(params object[] arguments) => Get("DeliveryNotes.Issued.Customer", arguments);
        public virtual string GetDeliveryNotesIssuedDate(params object[] arguments) => Get("DeliveryNotes.Issued.Date", arguments);
        public virtual string GetDeliveryNotesIssuedIssueDate(params object[] arguments) => Get("DeliveryNotes.Issued.IssueDate", arguments);
        public virtual string GetDeliveryNotesIssuedItems(params object[] arguments) => Get("DeliveryNotes.Issued.Items", arguments);
        public virtual string GetDeliveryNotesIssuedMarkAsEdit(params object[] arguments) => Get("DeliveryNotes.Issued.MarkAsEdit", arguments);
        public virtual string GetDeliveryNotesIssuedMarkAsNotEdit(params object[] arguments) => Get("DeliveryNotes.Issued.MarkAsNotEdit", arguments);
        public virtual string GetDeliveryNotesIssuedNoSelection(params object[] arguments) => Get("DeliveryNotes.Issued.NoSelection", arguments);
        public virtual string GetDeliveryNotesIssuedNumber(params object[] arguments) => Get("DeliveryNotes.Issued.Number", arguments);
        public virtual string GetDeliveryNotesIssuedPaymentChangeError(params object[] arguments) => Get("DeliveryNotes.Issued.PaymentChangeError", arguments);
        public virtual string GetDeliveryNotesIssuedPaymentChangeInvoiceChange(params object[] arguments) => Get("DeliveryNotes.Issued.PaymentChangeInvoiceChange", arguments);
        public virtual string GetDeliveryNotesIssuedPaymentDueDate(params object[] arguments) => Get("DeliveryNotes.Issued.PaymentDueDate", arguments);
        public virtual string GetDeliveryNotesIssuedPayments(params object[] arguments) => Get("DeliveryNotes.Issued.Payments", arguments);
        public virtual string GetDeliveryNotesIssuedPaymentsCannotBeEdited(params object[] arguments) => Get("DeliveryNotes.Issued.PaymentsCannotBeEdited", arguments);
        public virtual string GetDeliveryNotesIssuedPrintCopies(params object[] arguments) => Get("DeliveryNotes.Issued.PrintCopies", arguments);
        public virtual string GetDeliveryNotesIssuedSearchPlaceholder(params object[] arguments) => Get("DeliveryNotes.Issued.SearchPlaceholder", arguments);
        public virtual string GetDeliveryNotesIssuedSelectDeliveryNote(params object[] arguments) => Get("DeliveryNotes.Issued.SelectDeliveryNote", arguments);
        public virtual string GetDeliveryNotesIssuedSendEmail(params object[] arguments) => Get("DeliveryNotes.Issued.SendEmail", arguments);
        public virtual string GetDeliveryNotesIssuedSendEmailA4(params object[] arguments) => Get("DeliveryNotes.Issued.SendEmailA4", arguments);
        public virtual string GetDeliveryNotesIssuedShop(params object[] arguments) => Get("DeliveryNotes.Issued.Shop", arguments);
        /// <summary>
        /// Synchronized and Unsynchronized under Issued are separate keys from
        /// DeliveryNotes.Unsynchronized at the group root, even though the last segment matches.
        /// </summary>
        public virtual string GetDeliveryNotesIssuedSynchronized(params object[] arguments) => Get("DeliveryNotes.Issued.Synchronized", arguments);
        public virtual string GetDeliveryNotesIssuedUnsynchronized(params object[] arguments) => Get("DeliveryNotes.Issued.Unsynchronized", arguments);
        public virtual string GetDeliveryNotesIssuedYear(params object[] arguments) => Get("DeliveryNotes.Issued.Year", arguments);
        /// <summary>
        /// DeliveryNotes.New is one of three New keys, alongside DeliveryNotes.DeliveryNote.New and
        /// DeliveryNotes.Drafts.New. Each resolves independently because the full key string
        /// differs.
        /// </summary>
        public virtual string GetDeliveryNotesNew(params object[] arguments) => Get("DeliveryNotes.New", arguments);
        public virtual string GetDeliveryNotesPrintCopy(params object[] arguments) => Get("DeliveryNotes.Print.Copy", arguments);
        public virtual string GetDeliveryNotesPrintEmailError(params object[] arguments) => Get("DeliveryNotes.Print.EmailError", arguments);
        public virtual string GetDeliveryNotesPrintError(params object[] arguments) => Get("DeliveryNotes.Print.Error", arguments);
        public virtual string GetDeliveryNotesPrintErrorMessage(params object[] arguments) => Get("DeliveryNotes.Print.ErrorMessage", arguments);
        public virtual string GetDeliveryNotesPrintQuestionDeliveryNote(params object[] arguments) => Get("DeliveryNotes.Print.QuestionDeliveryNote", arguments);
        public virtual string GetDeliveryNotesPrintTitle(params object[] arguments) => Get("DeliveryNotes.Print.Title", arguments);
        public virtual string GetDeliveryNotesSave(params object[] arguments) => Get("DeliveryNotes.Save", arguments);
        public virtual string GetDeliveryNotesUnsynchronized(params object[] arguments) => Get("DeliveryNotes.Unsynchronized", arguments);
        /// <summary>
        /// The DeviceRegistration keys start here. All of them are a single segment below the root
        /// except the three FixSteps entries.
        /// </summary>
        public virtual string GetDeviceRegistrationAlreadyRegistered(params object[] arguments) => Get("DeviceRegistration.AlreadyRegistered", arguments);
        public virtual string GetDeviceRegistrationCashierPinMandatory(params object[] arguments) => Get("DeviceRegistration.CashierPinMandatory", arguments);
        public virtual string GetDeviceRegistrationClearRegistration(params object[] arguments) => Get("DeviceRegistration.ClearRegistration", arguments);
        public virtual string GetDeviceRegistrationClientIdEmpty(params object[] arguments) => Get("DeviceRegistration.ClientIdEmpty", arguments);
        public virtual string GetDeviceRegistrationConnect(params object[] arguments) => Get("DeviceRegistration.Connect", arguments);
        public virtual string GetDeviceRegistrationContextMissing(params object[] arguments) => Get("DeviceRegistration.ContextMissing", arguments);
        public virtual string GetDeviceRegistrationEnterLoginPIN(params object[] arguments) => Get("DeviceRegistration.EnterLoginPIN", arguments);
        public virtual string GetDeviceRegistrationError(params object[] arguments) => Get("DeviceRegistration.Error", arguments);
        public virtual string GetDeviceRegistrationFixRegistration(params object[] arguments) => Get("DeviceRegistration.FixRegistration", arguments);
        /// <summary>
        /// FixSteps.Step1 to Step3 add one more segment. The step number is the last character of
        /// both the key and the method name.
        /// </summary>
        public virtual string GetDeviceRegistrationFixStepsStep1(params object[] arguments) => Get("DeviceRegistration.FixSteps.Step1", arguments);
        public virtual string GetDeviceRegistrationFixStepsStep2(params object[] arguments) => Get("DeviceRegistration.FixSteps.Step2", arguments);
        public virtual string GetDeviceRegistrationFixStepsStep3(params object[] arguments) => Get("DeviceRegistration.FixSteps.Step3", arguments);
        public virtual string GetDeviceRegistrationInProgress(params object[] arguments) => Get("DeviceRegistration.InProgress", arguments);
        public virtual string GetDeviceRegistrationInsertCode(params object[] arguments) => Get("DeviceRegistration.InsertCode", arguments);
        public virtual string GetDeviceRegistrationInsertCodeForConnection(params object[] arguments) => Get("DeviceRegistration.InsertCodeForConnection", arguments);
        public virtual string GetDeviceRegistrationInstallationCode(params object[] arguments) => Get("DeviceRegistration.InstallationCode", arguments);
        public virtual string GetDeviceRegistrationLicenseExpired(params object[] arguments) => Get("DeviceRegistration.LicenseExpired", arguments);
        public virtual string GetDeviceRegistrationRegister(params object[] arguments) => Get("DeviceRegistration.Register", arguments);
        /// <summary>
        /// RegisterShort is its own key, separate from Register. Renaming one of them leaves the
        /// other untouched.
        /// </summary>
        public virtual string GetDeviceRegistrationRegisterShort(params object[] arguments) => Get("DeviceRegistration.RegisterShort", arguments);
        public virtual string GetDeviceRegistrationRegistrationError(params object[] arguments) => Get("DeviceRegistration.RegistrationError", arguments);
        public virtual string GetDeviceRegistrationScanQR(params object[] arguments) => Get("DeviceRegistration.ScanQR", arguments);
        public virtual string GetDeviceRegistrationSelectEndpoint(params object[] arguments) => Get("DeviceRegistration.SelectEndpoint", arguments);
        public virtual string GetDeviceRegistrationServerLocation(params object[] arguments) => Get("DeviceRegistration.ServerLocation", arguments);
        public virtual string GetDeviceRegistrationTitle(params object[] arguments) => Get("DeviceRegistration.Title", arguments);
        public virtual string GetDeviceRegistrationUnfiscalizedTitle(params object[] arguments) => Get("DeviceRegistration.UnfiscalizedTitle", arguments);
        public virtual string GetDeviceRegistrationUnsynchronizedTitle(params object[] arguments) => Get("DeviceRegistration.UnsynchronizedTitle", arguments);
        public virtual string GetDeviceRegistrationWrongPIN(params object[] arguments) => Get("DeviceRegistration.WrongPIN", arguments);
        /// <summary>
        /// The Dialogs keys start here. Every one has exactly three segments, Dialogs, a dialog
        /// name and an entry, so each method name is Dialogs followed by those two words.
        /// </summary>
        public virtual string GetDialogsAdditionalDataDescription(params object[] arguments) => Get("Dialogs.AdditionalData.Description", arguments);
        public virtual string GetDialogsAdditionalDataFooter(params object[] arguments) => Get("Dialogs.AdditionalData.Footer", arguments);
        public virtual string GetDialogsAdditionalDataHeader(params object[] arguments) => Get("Dialogs.AdditionalData.Header", arguments);
        public virtual string GetDialogsAdditionalDataTitle(params object[] arguments) => Get("Dialogs.AdditionalData.Title", arguments);
        /// <summary>
        /// AddVoucher is the largest Dialogs subgroup, with twenty-seven accessors from
        /// MultipurposeError to UseVatError, all sharing the DialogsAddVoucher prefix.
        /// </summary>
        public virtual string GetDialogsAddVoucherMultipurposeError(params object[] arguments) => Get("Dialogs.AddVoucher.MultipurposeError", arguments);
        public virtual string GetDialogsAddVoucherPromptAddMessage(params object[] arguments) => Get("Dialogs.AddVoucher.PromptAddMessage", arguments);
        public virtual string GetDialogsAddVoucherPromptAddTitle(params object[] arguments) => Get("Dialogs.AddVoucher.PromptAddTitle", arguments);
        public virtual string GetDialogsAddVoucherPromptMessage(params object[] arguments) => Get("Dialogs.AddVoucher.PromptMessage", arguments);
        public virtual string GetDialogsAddVoucherPromptMessageItem(params object[] arguments) => Get("Dialogs.AddVoucher.PromptMessageItem", arguments);
        public virtual string GetDialogsAddVoucherPromptTitle(params object[] arguments) => Get("Dialogs.AddVoucher.PromptTitle", arguments);
        public virtual string GetDialogsAddVoucherPromptUseMessage(params object[] arguments) => Get("Dialogs.AddVoucher.PromptUseMessage", arguments);
        public virtual string GetDialogsAddVoucherPromptUseTitle(params object[] arguments) => Get("Dialogs.AddVoucher.PromptUseTitle", arguments);
        public virtual string GetDialogsAddVoucherRefundError(params object[] arguments) => Get("Dialogs.AddVoucher.RefundError", arguments);
        public virtual string GetDialogsAddVoucherRefundErrorMessage(params object[] arguments) => Get("Dialogs.AddVoucher.RefundErrorMessage", arguments);
        /// <summary>
        /// RefundError, RefundErrorMessage, RefundErrorMultiple and RefundErrorTitle are four
        /// distinct keys. Each longer name is a different entry, not a variant the shorter one
        /// falls back to.
        /// </summary>
        public virtual string GetDialogsAddVoucherRefundErrorMultiple(params object[] arguments) => Get("Dialogs.AddVoucher.RefundErrorMultiple", arguments);
        public virtual string GetDialogsAddVoucherRefundErrorTitle(params object[] arguments) => Get("Dialogs.AddVoucher.RefundErrorTitle", arguments);
        public virtual string GetDialogsAddVoucherRefundNotSoldError(params object[] arguments) => Get("Dialogs.AddVoucher.RefundNotSoldError", arguments);
        public virtual string GetDialogsAddVoucherRefundUsedError(params object[] arguments) => Get("Dialogs.AddVoucher.RefundUsedError", arguments);
        public virtual string GetDialogsAddVoucherSaleError(params object[] arguments) => Get("Dialogs.AddVoucher.SaleError", arguments);
        public virtual string GetDialogsAddVoucherSaleErrorTitle(params object[] arguments) => Get("Dialogs.AddVoucher.SaleErrorTitle", arguments);
        public virtual string GetDialogsAddVoucherSerialExpired(params object[] arguments) => Get("Dialogs.AddVoucher.SerialExpired", arguments);
        public virtual string GetDialogsAddVoucherSerialNonissued(params object[] arguments) => Get("Dialogs.AddVoucher.SerialNonissued", arguments);
        public virtual string GetDialogsAddVoucherSerialNotFound(params object[] arguments) => Get("Dialogs.AddVoucher.SerialNotFound", arguments);
        public virtual string GetDialogsAddVoucherSerialNotSold(params object[] arguments) => Get("Dialogs.AddVoucher.SerialNotSold", arguments);
        public virtual string GetDialogsAddVoucherSerialSold(params object[] arguments) => Get("Dialogs.AddVoucher.SerialSold", arguments);
        /// <summary>
        /// SerialSoldMultiple stands beside SerialSold as a separate key. The caller chooses
        /// between them; neither method picks one based on its arguments.
        /// </summary>
        public virtual string GetDialogsAddVoucherSerialSoldMultiple(params object[] arguments) => Get("Dialogs.AddVoucher.SerialSoldMultiple", arguments);
        public virtual string GetDialogsAddVoucherSerialUsed(params object[] arguments) => Get("Dialogs.AddVoucher.SerialUsed", arguments);
        public virtual string GetDialogsAddVoucherTitle(params object[] arguments) => Get("Dialogs.AddVoucher.Title", arguments);
        public virtual string GetDialogsAddVoucherUseErrorTitle(params object[] arguments) => Get("Dialogs.AddVoucher.UseErrorTitle", arguments);
        public virtual string GetDialogsAddVoucherUseTitle(params object[] arguments) => Get("Dialogs.AddVoucher.UseTitle", arguments);
        /// <summary>
        /// This key spells Vat in mixed case, while the DeliveryNote keys use VAT. Casing is taken
        /// literally in both the key and the method name, so the two spellings are not
        /// interchangeable.
        /// </summary>
        public virtual string GetDialogsAddVoucherUseVatError(params object[] arguments) => Get("Dialogs.AddVoucher.UseVatError", arguments);
        public virtual string GetDialogsAdvanceUsedMessage(params object[] arguments) => Get("Dialogs.AdvanceUsed.Message", arguments);
        public virtual string GetDialogsAdvanceUsedTitle(params object[] arguments) => Get("Dialogs.AdvanceUsed.Title", arguments);
        /// <summary>
        /// FURSLog is kept exactly as written in both the key and the method name, following the
        /// same dot-stripping rule as every other accessor.
        /// </summary>
        public virtual string GetDialogsFURSLogTitle(params object[] arguments) => Get("Dialogs.FURSLog.Title", arguments);
        /// <summary>
        /// The InvoiceConnect subgroup runs from AccountBook to Title. ElectronicDevice and
        /// ElectronicDeviceId are two separate keys.
        /// </summary>
        public virtual string GetDialogsInvoiceConnectAccountBook(params object[] arguments) => Get("Dialogs.InvoiceConnect.AccountBook", arguments);
        public virtual string GetDialogsInvoiceConnectBusinessPremise(params object[] arguments) => Get("Dialogs.InvoiceConnect.BusinessPremise", arguments);
        public virtual string GetDialogsInvoiceConnectElectronicDevice(params object[] arguments) => Get("Dialogs.InvoiceConnect.ElectronicDevice", arguments);
        public virtual string GetDialogsInvoiceConnectElectronicDeviceId(params object[] arguments) => Get("Dialogs.InvoiceConnect.ElectronicDeviceId", arguments);
        public virtual string GetDialogsInvoiceConnectInvoiceData(params object[] arguments) => Get("Dialogs.InvoiceConnect.InvoiceData", arguments);
        public virtual string GetDialogsInvoiceConnectInvoiceDate(params object[] arguments) => Get("Dialogs.InvoiceConnect.InvoiceDate", arguments);
        public virtual string GetDialogsInvoiceConnectInvoiceNumber(params object[] arguments) => Get("Dialogs.InvoiceConnect.InvoiceNumber", arguments);
        public virtual string GetDialogsInvoiceConnectInvoiceTime(params object[] arguments) => Get("Dialogs.InvoiceConnect.InvoiceTime", arguments);
        public virtual string GetDialogsInvoiceConnectReturnNotMatch(params object[] arguments) => Get("Dialogs.InvoiceConnect.ReturnNotMatch", arguments);
        public virtual string GetDialogsInvoiceConnectSaveLocation(params object[] arguments) => Get("Dialogs.InvoiceConnect.SaveLocation", arguments);
        public virtual string GetDialogsInvoiceConnectTitle(params object[] arguments) => Get("Dialogs.InvoiceConnect.Title", arguments);
        public virtual string GetDialogsInvoiceDiscountTitle(params object[] arguments) => Get("Dialogs.InvoiceDiscount.Title", arguments);
        /// <summary>
        /// DiscountInEur and DiscountInPercentage are sibling keys under ItemDiscount, each passed
        /// to Get with whatever arguments the caller supplies.
        /// </summary>
        public virtual string GetDialogsItemDiscountDiscountInEur(params object[] arguments) => Get("Dialogs.ItemDiscount.DiscountInEur", arguments);
        public virtual string GetDialogsItemDiscountDiscountInPercentage(params object[] arguments) => Get("Dialogs.ItemDiscount.DiscountInPercentage", arguments);
        public virtual string GetDialogsItemDiscountPriceWithDiscount(params object[] arguments) => Get("Dialogs.ItemDiscount.PriceWithDiscount", arguments);
        public virtual string GetDialogsItemDiscountTitle(params object[] arguments) => Get("Dialogs.ItemDiscount.Title", arguments);
        public virtual string GetDialogsItemOrLegalPersonTitle(params object[] arguments) => Get("Dialogs.ItemOrLegalPerson.Title", arguments);
        public virtual string GetDialogsItemPricePlaceHolder(params object[] arguments) => Get("Dialogs.ItemPrice.PlaceHolder", arguments);
        public virtual string GetDialogsItemPriceTitle(params object[] arguments) => Get("Dialogs.ItemPrice.Title", arguments);
        /// <summary>
        /// Quantity appears twice in the name because the key is Dialogs.ItemQuantity.Quantity, and
        /// dropping the dots joins both segments into one name.
        /// </summary>
        public virtual string GetDialogsItemQuantityQuantity(params object[] arguments) => Get("Dialogs.ItemQuantity.Quantity", arguments);
    }
}
