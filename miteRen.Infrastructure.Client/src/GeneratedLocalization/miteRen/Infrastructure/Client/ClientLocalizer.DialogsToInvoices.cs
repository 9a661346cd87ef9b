/*
 * Gives the client one named text lookup per fixed, dotted resource key, covering dialogs, drafts,
 * email, exceptions, the FURSLog view, gift cards, backend data import, initialization and
 * invoices. None of the methods keeps state. Each one passes its hard-coded key, together with the
 * caller's arguments array as received, to Get and returns whatever string Get produces. Each
 * method name is "Get" followed by the key with its dots removed, so callers use compile-checked
 * names instead of typing key strings. Every method is public and virtual, so a derived class can
 * replace the text behind single keys while the other keys still go through Get.
 */
using Microsoft.Extensions.Localization;
using System;

namespace GeneratedLocalization.miteRen.Infrastructure.Client
{
    public partial class ClientLocalizer
    {
        /// <summary>
        /// With no arguments, the params array arrives as an empty array of length zero, not null.
        /// A call such as GetDialogsItemSelectionEntryTitle(3, "A") produces a two-element object
        /// array holding 3 and "A". That array goes to Get as it is, and Get alone decides how the
        /// values combine with the looked-up text.
        /// </summary>
        public virtual string GetDialogsItemSelectionEntryTitle(params object[] arguments)
        {
            // The key literal is the only link between this method and its resource entry. If a
            // letter or dot in it changes, the method name stays the same and every caller still
            // compiles, but Get is asked for a different key. A rename in the resource data
            // therefore has to be matched here by hand.
            return Get("Dialogs.ItemSelectionEntry.Title", arguments);
        }
        /// <summary>
        /// Three methods share the "Dialogs.MissingItemData." prefix and differ only in the last
        /// key segment. The naming rule traced for this one: "Dialogs.MissingItemData.Description"
        /// minus its two dots gives DialogsMissingItemDataDescription, and adding "Get" gives the
        /// method name.
        /// </summary>
        public virtual string GetDialogsMissingItemDataDescription(params object[] arguments)
        {
            return Get("Dialogs.MissingItemData.Description", arguments);
        }
        /// <summary>
        /// A lone null literal, as in GetDialogsMissingItemDataPriceRequired(null), makes arguments
        /// itself null rather than a one-element array holding null, because null converts directly
        /// to object[]. To send one null value, pass new object[] { null }. Get receives whichever
        /// of the two forms the call produced.
        /// </summary>
        public virtual string GetDialogsMissingItemDataPriceRequired(params object[] arguments)
        {
            return Get("Dialogs.MissingItemData.PriceRequired", arguments);
        }
        public virtual string GetDialogsMissingItemDataTitle(params object[] arguments)
        {
            return Get("Dialogs.MissingItemData.Title", arguments);
        }
        /// <summary>
        /// The NewYear message and title are two separate keys. A caller that needs both makes two
        /// calls, and each call is its own lookup through Get with its own arguments array.
        /// </summary>
        public virtual string GetDialogsNewYearMessage(params object[] arguments)
        {
            return Get("Dialogs.NewYear.Message", arguments);
        }
        public virtual string GetDialogsNewYearTitle(params object[] arguments)
        {
            return Get("Dialogs.NewYear.Title", arguments);
        }
        /// <summary>
        /// Dots are dropped, not replaced, when forming names. The key
        /// "Dialogs.Refiscalize.AlertMessage" and a key shaped like
        /// "Dialogs.Refiscalize.Alert.Message" would both produce
        /// GetDialogsRefiscalizeAlertMessage. A key of the second shape therefore could not be
        /// added beside this one without picking another method name.
        /// </summary>
        public virtual string GetDialogsRefiscalizeAlertMessage(params object[] arguments)
        {
            return Get("Dialogs.Refiscalize.AlertMessage", arguments);
        }
        public virtual string GetDialogsRefiscalizeMessage(params object[] arguments)
        {
            return Get("Dialogs.Refiscalize.Message", arguments);
        }
        /// <summary>
        /// OverlayTitle and Title are two distinct keys under "Dialogs.Refiscalize.". Calling one
        /// never falls back to the other inside these methods; any fallback between entries could
        /// only come from Get.
        /// </summary>
        public virtual string GetDialogsRefiscalizeOverlayTitle(params object[] arguments)
        {
            return Get("Dialogs.Refiscalize.OverlayTitle", arguments);
        }
        public virtual string GetDialogsRefiscalizeShow(params object[] arguments)
        {
            return Get("Dialogs.Refiscalize.Show", arguments);
        }
        public virtual string GetDialogsRefiscalizeTitle(params object[] arguments)
        {
            return Get("Dialogs.Refiscalize.Title", arguments);
        }
        /// <summary>
        /// In the Resynchronize group, DeliveryNoteMessage, DeliveryNoteShow and DeliveryNoteTitle
        /// are single segments after "Dialogs.Resynchronize.", not a nested DeliveryNote level.
        /// Only the key literal, not the method name, shows where the dots fall.
        /// </summary>
        public virtual string GetDialogsResynchronizeAlertMessage(params object[] arguments)
        {
            return Get("Dialogs.Resynchronize.AlertMessage", arguments);
        }
        public virtual string GetDialogsResynchronizeDeliveryNoteMessage(params object[] arguments)
        {
            return Get("Dialogs.Resynchronize.DeliveryNoteMessage", arguments);
        }
        public virtual string GetDialogsResynchronizeDeliveryNoteShow(params object[] arguments)
        {
            return Get("Dialogs.Resynchronize.DeliveryNoteShow", arguments);
        }
        public virtual string GetDialogsResynchronizeDeliveryNoteTitle(params object[] arguments)
        {
            return Get("Dialogs.Resynchronize.DeliveryNoteTitle", arguments);
        }
        public virtual string GetDialogsResynchronizeMessage(params object[] arguments)
        {
            return Get("Dialogs.Resynchronize.Message", arguments);
        }
        public virtual string GetDialogsResynchronizeShow(params object[] arguments)
        {
            return Get("Dialogs.Resynchronize.Show", arguments);
        }
        public virtual string GetDialogsResynchronizeTitle(params object[] arguments)
        {
            return Get("Dialogs.Resynchronize.Title", arguments);
        }
        /// <summary>
        /// An existing object[] passed directly, as in GetDialogsSerialNumberLengthError(values),
        /// is handed to Get as that same array instead of being wrapped. Casting it first, as in
        /// (object)values, wraps it as the single element of a new one-element array. The two calls
        /// therefore give Get different argument shapes.
        /// </summary>
        public virtual string GetDialogsSerialNumberLengthError(params object[] arguments)
        {
            return Get("Dialogs.SerialNumber.LengthError", arguments);
        }
        /// <summary>
        /// The key keeps the capital H in "PlaceHolder", and the method name copies it. The casing
        /// of the method name tells the key's casing exactly, because names are formed only by
        /// removing dots.
        /// </summary>
        public virtual string GetDialogsSerialNumberPlaceHolder(params object[] arguments)
        {
            return Get("Dialogs.SerialNumber.PlaceHolder", arguments);
        }
        public virtual string GetDialogsSerialNumberTitle(params object[] arguments)
        {
            return Get("Dialogs.SerialNumber.Title", arguments);
        }
        /// <summary>
        /// The SmallAdjustmentPrompt pair follows the same Message/Title split as the NewYear and
        /// Refiscalize groups, each half under its own key below "Dialogs.SmallAdjustmentPrompt.".
        /// </summary>
        public virtual string GetDialogsSmallAdjustmentPromptMessage(params object[] arguments)
        {
            return Get("Dialogs.SmallAdjustmentPrompt.Message", arguments);
        }
        public virtual string GetDialogsSmallAdjustmentPromptTitle(params object[] arguments)
        {
            return Get("Dialogs.SmallAdjustmentPrompt.Title", arguments);
        }
        /// <summary>
        /// Four keys sit under "Dialogs.Taxpayer.". The all-capital "VAT" in "VATLiableInvoice" is
        /// kept in both the key and the method name, for the same reason as other casing: names
        /// only drop dots.
        /// </summary>
        public virtual string GetDialogsTaxpayerContent(params object[] arguments)
        {
            return Get("Dialogs.Taxpayer.Content", arguments);
        }
        public virtual string GetDialogsTaxpayerSimplifiedInvoice(params object[] arguments)
        {
            return Get("Dialogs.Taxpayer.SimplifiedInvoice", arguments);
        }
        public virtual string GetDialogsTaxpayerTitle(params object[] arguments)
        {
            return Get("Dialogs.Taxpayer.Title", arguments);
        }
        public virtual string GetDialogsTaxpayerVATLiableInvoice(params object[] arguments)
        {
            return Get("Dialogs.Taxpayer.VATLiableInvoice", arguments);
        }
        /// <summary>
        /// These four keys start with the top-level "Draft." prefix. They are separate entries from
        /// "Invoices.Drafts" and "Invoices.DraftName" further down, so the two families can return
        /// unrelated texts even where their names look alike.
        /// </summary>
        public virtual string GetDraftCannotDiscard(params object[] arguments)
        {
            return Get("Draft.CannotDiscard", arguments);
        }
        public virtual string GetDraftDiscard(params object[] arguments)
        {
            return Get("Draft.Discard", arguments);
        }
        public virtual string GetDraftOpen(params object[] arguments)
        {
            return Get("Draft.Open", arguments);
        }
        public virtual string GetDraftSearch(params object[] arguments)
        {
            return Get("Draft.Search", arguments);
        }
        /// <summary>
        /// Email keys are split between direct children of "Email." and the nested "Email.Form."
        /// level. The nested level begins with GetEmailFormBody; in the method names the word
        /// "Form" is the only trace of the extra dot.
        /// </summary>
        public virtual string GetEmailAfterOAuth(params object[] arguments)
        {
            return Get("Email.AfterOAuth", arguments);
        }
        public virtual string GetEmailAuthentication(params object[] arguments)
        {
            return Get("Email.Authentication", arguments);
        }
        public virtual string GetEmailErrorOAuth(params object[] arguments)
        {
            return Get("Email.ErrorOAuth", arguments);
        }
        public virtual string GetEmailErrorSending(params object[] arguments)
        {
            return Get("Email.ErrorSending", arguments);
        }
        /// <summary>
        /// Six methods map to "Email.Form.*" keys: Body, Email, Error, Name, Subject and To.
        /// "Email.Form.Email" repeats the segment name, and its method reads GetEmailFormEmail
        /// under the same dot-removal rule.
        /// </summary>
        public virtual string GetEmailFormBody(params object[] arguments)
        {
            return Get("Email.Form.Body", arguments);
        }
        public virtual string GetEmailFormEmail(params object[] arguments)
        {
            return Get("Email.Form.Email", arguments);
        }
        public virtual string GetEmailFormError(params object[] arguments)
        {
            return Get("Email.Form.Error", arguments);
        }
        public virtual string GetEmailFormName(params object[] arguments)
        {
            return Get("Email.Form.Name", arguments);
        }
        public virtual string GetEmailFormSubject(params object[] arguments)
        {
            return Get("Email.Form.Subject", arguments);
        }
        public virtual string GetEmailFormTo(params object[] arguments)
        {
            return Get("Email.Form.To", arguments);
        }
        public virtual string GetEmailSendEmail(params object[] arguments)
        {
            return Get("Email.SendEmail", arguments);
        }
        public virtual string GetEmailSent(params object[] arguments)
        {
            return Get("Email.Sent", arguments);
        }
        /// <summary>
        /// The "Exception." group is the largest prefix here. Get is given only the key string, so
        /// the spelling in each literal, letter for letter, is what must exist in the resource
        /// data. Each method name mirrors that spelling exactly.
        /// </summary>
        public virtual string GetExceptionAdminConnectionErrror(params object[] arguments)
        {
            return Get("Exception.AdminConnectionErrror", arguments);
        }
        public virtual string GetExceptionAutomaticVoidFinish(params object[] arguments)
        {
            return Get("Exception.AutomaticVoidFinish", arguments);
        }
        public virtual string GetExceptionBackendError(params object[] arguments)
        {
            return Get("Exception.BackendError", arguments);
        }
        /// <summary>
        /// Keys differing only by a suffix are independent entries. For example,
        /// "Exception.CannotUpdateInvoiceItem" and "Exception.CannotUpdateInvoiceItemValues" each
        /// go to Get on their own, and neither method calls the other.
        /// </summary>
        public virtual string GetExceptionCannotAddInvoiceItem(params object[] arguments)
        {
            return Get("Exception.CannotAddInvoiceItem", arguments);
        }
        public virtual string GetExceptionCannotChangeItemQuantitiy(params object[] arguments)
        {
            return Get("Exception.CannotChangeItemQuantitiy", arguments);
        }
        public virtual string GetExceptionCannotCreateInvoice(params object[] arguments)
        {
            return Get("Exception.CannotCreateInvoice", arguments);
        }
        public virtual string GetExceptionCannotFindInvoice(params object[] arguments)
        {
            return Get("Exception.CannotFindInvoice", arguments);
        }
        public virtual string GetExceptionCannotUpdateDeliveryNoteItemValues(params object[] arguments)
        {
            return Get("Exception.CannotUpdateDeliveryNoteItemValues", arguments);
        }
        public virtual string GetExceptionCannotUpdateDescription(params object[] arguments)
        {
            return Get("Exception.CannotUpdateDescription", arguments);
        }
        public virtual string GetExceptionCannotUpdateDiscount(params object[] arguments)
        {
            return Get("Exception.CannotUpdateDiscount", arguments);
        }
        public virtual string GetExceptionCannotUpdateInvoice(params object[] arguments)
        {
            return Get("Exception.CannotUpdateInvoice", arguments);
        }
        public virtual string GetExceptionCannotUpdateInvoiceItem(params object[] arguments)
        {
            return Get("Exception.CannotUpdateInvoiceItem", arguments);
        }
        public virtual string GetExceptionCannotUpdateInvoiceItemValues(params object[] arguments)
        {
            return Get("Exception.CannotUpdateInvoiceItemValues", arguments);
        }
        public virtual string GetExceptionCannotUpdateInvoiceReference(params object[] arguments)
        {
            return Get("Exception.CannotUpdateInvoiceReference", arguments);
        }
        public virtual string GetExceptionCannotUpdateItemQuantitiy(params object[] arguments)
        {
            return Get("Exception.CannotUpdateItemQuantitiy", arguments);
        }
        public virtual string GetExceptionCannotUpdateLegalPerson(params object[] arguments)
        {
            return Get("Exception.CannotUpdateLegalPerson", arguments);
        }
        /// <summary>
        /// ConnectionError, NoInternetConnection and AdminConnectionErrror are three different
        /// keys. A caller chooses among them by calling a different method, since none of these
        /// methods takes a selector argument.
        /// </summary>
        public virtual string GetExceptionConnectionError(params object[] arguments)
        {
            return Get("Exception.ConnectionError", arguments);
        }
        public virtual string GetExceptionDeliveryNoteEmpty(params object[] arguments)
        {
            return Get("Exception.DeliveryNoteEmpty", arguments);
        }
        public virtual string GetExceptionDeliveryNoteNotExist(params object[] arguments)
        {
            return Get("Exception.DeliveryNoteNotExist", arguments);
        }
        public virtual string GetExceptionDeviceError(params object[] arguments)
        {
            return Get("Exception.DeviceError", arguments);
        }
        public virtual string GetExceptionEntryNumberIncorrectFormat(params object[] arguments)
        {
            return Get("Exception.EntryNumberIncorrectFormat", arguments);
        }
        /// <summary>
        /// Because this method is virtual, a derived class that overrides GetExceptionError changes
        /// the text for every caller holding a ClientLocalizer reference. All other exception keys
        /// keep going through Get unchanged. "Exception.Error" is also distinct from
        /// "Invoices.Invoice.Error" and "GiftCards.Dialog.Error".
        /// </summary>
        public virtual string GetExceptionError(params object[] arguments)
        {
            return Get("Exception.Error", arguments);
        }
        public virtual string GetExceptionErrorSavingDeliveryNote(params object[] arguments)
        {
            return Get("Exception.ErrorSavingDeliveryNote", arguments);
        }
        public virtual string GetExceptionErrorSavingInvoice(params object[] arguments)
        {
            return Get("Exception.ErrorSavingInvoice", arguments);
        }
        public virtual string GetExceptionInvoiceEmpty(params object[] arguments)
        {
            return Get("Exception.InvoiceEmpty", arguments);
        }
        /// <summary>
        /// InvoiceNotExist and InvoiceNotFound are separate keys despite the similar names. Code
        /// that switches from one method to the other gets whatever different entry Get returns for
        /// the other key.
        /// </summary>
        public virtual string GetExceptionInvoiceNotExist(params object[] arguments)
        {
            return Get("Exception.InvoiceNotExist", arguments);
        }
        public virtual string GetExceptionInvoiceNotFound(params object[] arguments)
        {
            return Get("Exception.InvoiceNotFound", arguments);
        }
        public virtual string GetExceptionInvoiceRetrievingError(params object[] arguments)
        {
            return Get("Exception.InvoiceRetrievingError", arguments);
        }
        public virtual string GetExceptionLoginToServerException(params object[] arguments)
        {
            return Get("Exception.LoginToServerException", arguments);
        }
        /// <summary>
        /// Both Loyality keys sit directly under "Exception.", with "VATRate" kept in capitals in
        /// the key and the name. The connector and item variants are separate entries.
        /// </summary>
        public virtual string GetExceptionLoyalityVATRateConnectorError(params object[] arguments)
        {
            return Get("Exception.LoyalityVATRateConnectorError", arguments);
        }
        public virtual string GetExceptionLoyalityVATRateItemError(params object[] arguments)
        {
            return Get("Exception.LoyalityVATRateItemError", arguments);
        }
        public virtual string GetExceptionNoButtonSchema(params object[] arguments)
        {
            return Get("Exception.NoButtonSchema", arguments);
        }
        public virtual string GetExceptionNoContext(params object[] arguments)
        {
            return Get("Exception.NoContext", arguments);
        }
        public virtual string GetExceptionNoInternetConnection(params object[] arguments)
        {
            return Get("Exception.NoInternetConnection", arguments);
        }
        public virtual string GetExceptionNoValidCertificates(params object[] arguments)
        {
            return Get("Exception.NoValidCertificates", arguments);
        }
        public virtual string GetExceptionPaymentEditError(params object[] arguments)
        {
            return Get("Exception.PaymentEditError", arguments);
        }
        public virtual string GetExceptionPaymentMethodNotFound(params object[] arguments)
        {
            return Get("Exception.PaymentMethodNotFound", arguments);
        }
        public virtual string GetExceptionPaymentNotMatching(params object[] arguments)
        {
            return Get("Exception.PaymentNotMatching", arguments);
        }
        /// <summary>
        /// From here, keys sit one level deeper under "Exception.Print.". The method names show
        /// "ExceptionPrint" run together because the dot between the two segments is removed.
        /// </summary>
        public virtual string GetExceptionPrintCannotPrint(params object[] arguments)
        {
            return Get("Exception.Print.CannotPrint", arguments);
        }
        public virtual string GetExceptionPrintDownloadFile(params object[] arguments)
        {
            return Get("Exception.Print.DownloadFile", arguments);
        }
        public virtual string GetExceptionPrintDownloadFileButton(params object[] arguments)
        {
            return Get("Exception.Print.DownloadFileButton", arguments);
        }
        public virtual string GetExceptionPrintSendEmail(params object[] arguments)
        {
            return Get("Exception.Print.SendEmail", arguments);
        }
        public virtual string GetExceptionPrintSettings(params object[] arguments)
        {
            return Get("Exception.Print.Settings", arguments);
        }
        public virtual string GetExceptionPrintTitle(params object[] arguments)
        {
            return Get("Exception.Print.Title", arguments);
        }
        /// <summary>
        /// This key has four segments, "Exception.Print.Win32Exception.Error", so three dots are
        /// dropped to form the name. The paired Title method below follows the same depth, and the
        /// casing "Win32" is kept unchanged.
        /// </summary>
        public virtual string GetExceptionPrintWin32ExceptionError(params object[] arguments)
        {
            return Get("Exception.Print.Win32Exception.Error", arguments);
        }
        public virtual string GetExceptionPrintWin32ExceptionTitle(params object[] arguments)
        {
            return Get("Exception.Print.Win32Exception.Title", arguments);
        }
        /// <summary>
        /// "Exception.QuantityError" and "Exception.QuantityErrorMessage" share a prefix but are
        /// separate keys. The message is not derived from the error text in this code; each is
        /// looked up on its own.
        /// </summary>
        public virtual string GetExceptionQuantityError(params object[] arguments)
        {
            return Get("Exception.QuantityError", arguments);
        }
        public virtual string GetExceptionQuantityErrorMessage(params object[] arguments)
        {
            return Get("Exception.QuantityErrorMessage", arguments);
        }
        public virtual string GetExceptionSalesPointError(params object[] arguments)
        {
            return Get("Exception.SalesPointError", arguments);
        }
        /// <summary>
        /// "Exception.Title" is a direct child of "Exception.", distinct from
        /// "Exception.Print.Title" and "Exception.Print.Win32Exception.Title". Each has its own
        /// entry, so changing one does not change the others.
        /// </summary>
        public virtual string GetExceptionTitle(params object[] arguments)
        {
            return Get("Exception.Title", arguments);
        }
        /// <summary>
        /// Four keys under the top-level "FURSLog." prefix, with the upper-case prefix copied into
        /// the method names. These are distinct from the single "Invoices.FURSLog" key further
        /// down.
        /// </summary>
        public virtual string GetFURSLogErrorCode(params object[] arguments)
        {
            return Get("FURSLog.ErrorCode", arguments);
        }
        public virtual string GetFURSLogErrorMessage(params object[] arguments)
        {
            return Get("FURSLog.ErrorMessage", arguments);
        }
        public virtual string GetFURSLogRequest(params object[] arguments)
        {
            return Get("FURSLog.Request", arguments);
        }
        public virtual string GetFURSLogWhen(params object[] arguments)
        {
            return Get("FURSLog.When", arguments);
        }
        /// <summary>
        /// Fourteen methods map to keys under "GiftCards.Dialog.". PaymentMethod, PaymentMethodId
        /// and PaymentMethodName are three separate entries, as are Valid, ValidFrom and ValidTo.
        /// Callers choose the exact entry by method, not by argument.
        /// </summary>
        public virtual string GetGiftCardsDialogActive(params object[] arguments)
        {
            return Get("GiftCards.Dialog.Active", arguments);
        }
        public virtual string GetGiftCardsDialogCreated(params object[] arguments)
        {
            return Get("GiftCards.Dialog.Created", arguments);
        }
        public virtual string GetGiftCardsDialogCurrentAmount(params object[] arguments)
        {
            return Get("GiftCards.Dialog.CurrentAmount", arguments);
        }
        public virtual string GetGiftCardsDialogCustomer(params object[] arguments)
        {
            return Get("GiftCards.Dialog.Customer", arguments);
        }
        public virtual string GetGiftCardsDialogError(params object[] arguments)
        {
            return Get("GiftCards.Dialog.Error", arguments);
        }
        public virtual string GetGiftCardsDialogNumber(params object[] arguments)
        {
            return Get("GiftCards.Dialog.Number", arguments);
        }
        public virtual string GetGiftCardsDialogPaymentMethod(params object[] arguments)
        {
            return Get("GiftCards.Dialog.PaymentMethod", arguments);
        }
        public virtual string GetGiftCardsDialogPaymentMethodId(params object[] arguments)
        {
            return Get("GiftCards.Dialog.PaymentMethodId", arguments);
        }
        public virtual string GetGiftCardsDialogPaymentMethodName(params object[] arguments)
        {
            return Get("GiftCards.Dialog.PaymentMethodName", arguments);
        }
        public virtual string GetGiftCardsDialogPurchaseAmount(params object[] arguments)
        {
            return Get("GiftCards.Dialog.PurchaseAmount", arguments);
        }
        public virtual string GetGiftCardsDialogStartingAmount(params object[] arguments)
        {
            return Get("GiftCards.Dialog.StartingAmount", arguments);
        }
        public virtual string GetGiftCardsDialogValid(params object[] arguments)
        {
            return Get("GiftCards.Dialog.Valid", arguments);
        }
        public virtual string GetGiftCardsDialogValidFrom(params object[] arguments)
        {
            return Get("GiftCards.Dialog.ValidFrom", arguments);
        }
        public virtual string GetGiftCardsDialogValidTo(params object[] arguments)
        {
            return Get("GiftCards.Dialog.ValidTo", arguments);
        }
        /// <summary>
        /// Five keys sit under "GiftCards.SaleDialog.". Title and TitleCustomer are distinct
        /// entries, so a caller wanting the customer variant must call that method rather than pass
        /// the customer through arguments.
        /// </summary>
        public virtual string GetGiftCardsSaleDialogAfterPurchase(params object[] arguments)
        {
            return Get("GiftCards.SaleDialog.AfterPurchase", arguments);
        }
        public virtual string GetGiftCardsSaleDialogOnCard(params object[] arguments)
        {
            return Get("GiftCards.SaleDialog.OnCard", arguments);
        }
        public virtual string GetGiftCardsSaleDialogPrinting(params object[] arguments)
        {
            return Get("GiftCards.SaleDialog.Printing", arguments);
        }
        public virtual string GetGiftCardsSaleDialogTitle(params object[] arguments)
        {
            return Get("GiftCards.SaleDialog.Title", arguments);
        }
        public virtual string GetGiftCardsSaleDialogTitleCustomer(params object[] arguments)
        {
            return Get("GiftCards.SaleDialog.TitleCustomer", arguments);
        }
        /// <summary>
        /// SelectTitle and Title sit directly under "GiftCards.", one level above the Dialog and
        /// SaleDialog groups. Their method names are correspondingly shorter.
        /// </summary>
        public virtual string GetGiftCardsSelectTitle(params object[] arguments)
        {
            return Get("GiftCards.SelectTitle", arguments);
        }
        public virtual string GetGiftCardsTitle(params object[] arguments)
        {
            return Get("GiftCards.Title", arguments);
        }
        /// <summary>
        /// ImportBackendData keys are all direct children of "ImportBackendData.".
        /// AdminClockNotSynced and ClockNotSynced are separate entries, as are Cancel and
        /// Cancelled.
        /// </summary>
        public virtual string GetImportBackendDataAdminClockNotSynced(params object[] arguments)
        {
            return Get("ImportBackendData.AdminClockNotSynced", arguments);
        }
        public virtual string GetImportBackendDataAskUpdate(params object[] arguments)
        {
            return Get("ImportBackendData.AskUpdate", arguments);
        }
        public virtual string GetImportBackendDataCancel(params object[] arguments)
        {
            return Get("ImportBackendData.Cancel", arguments);
        }
        public virtual string GetImportBackendDataCancelled(params object[] arguments)
        {
            return Get("ImportBackendData.Cancelled", arguments);
        }
        public virtual string GetImportBackendDataClockNotSynced(params object[] arguments)
        {
            return Get("ImportBackendData.ClockNotSynced", arguments);
        }
        public virtual string GetImportBackendDataContinue(params object[] arguments)
        {
            return Get("ImportBackendData.Continue", arguments);
        }
        public virtual string GetImportBackendDataContinueOffline(params object[] arguments)
        {
            return Get("ImportBackendData.ContinueOffline", arguments);
        }
        /// <summary>
        /// The key segment "CurrentMiteRenVersion" keeps its mixed casing, and the method name
        /// copies it unchanged. Whatever version value a caller supplies travels only through the
        /// arguments array into Get.
        /// </summary>
        public virtual string GetImportBackendDataCurrentMiteRenVersion(params object[] arguments)
        {
            return Get("ImportBackendData.CurrentMiteRenVersion", arguments);
        }
        public virtual string GetImportBackendDataDatabaseRecovery(params object[] arguments)
        {
            return Get("ImportBackendData.DatabaseRecovery", arguments);
        }
        public virtual string GetImportBackendDataDataSyncing(params object[] arguments)
        {
            return Get("ImportBackendData.DataSyncing", arguments);
        }
        /// <summary>
        /// Keys ending in "Alt" are full keys of their own, not variants picked at run time. For
        /// example, "ImportBackendData.DataSyncingAlt" and "ImportBackendData.DataSyncing" are each
        /// fetched only by their own method.
        /// </summary>
        public virtual string GetImportBackendDataDataSyncingAlt(params object[] arguments)
        {
            return Get("ImportBackendData.DataSyncingAlt", arguments);
        }
        public virtual string GetImportBackendDataFailedInvoiceSync(params object[] arguments)
        {
            return Get("ImportBackendData.FailedInvoiceSync", arguments);
        }
        public virtual string GetImportBackendDataOpenFolder(params object[] arguments)
        {
            return Get("ImportBackendData.OpenFolder", arguments);
        }
        public virtual string GetImportBackendDataRecoveryFailed(params object[] arguments)
        {
            return Get("ImportBackendData.RecoveryFailed", arguments);
        }
        public virtual string GetImportBackendDataRecoveryTitle(params object[] arguments)
        {
            return Get("ImportBackendData.RecoveryTitle", arguments);
        }
        public virtual string GetImportBackendDataRegisterReady(params object[] arguments)
        {
            return Get("ImportBackendData.RegisterReady", arguments);
        }
        public virtual string GetImportBackendDataSyncFinished(params object[] arguments)
        {
            return Get("ImportBackendData.SyncFinished", arguments);
        }
        public virtual string GetImportBackendDataSyncRunning(params object[] arguments)
        {
            return Get("ImportBackendData.SyncRunning", arguments);
        }
        public virtual string GetImportBackendDataSyncRunningAlt(params object[] arguments)
        {
            return Get("ImportBackendData.SyncRunningAlt", arguments);
        }
        public virtual string GetImportBackendDataTryAgain(params object[] arguments)
        {
            return Get("ImportBackendData.TryAgain", arguments);
        }
        /// <summary>
        /// VersionIncompatible and VersionNotCompatible are two separate keys with two methods.
        /// Each call reaches only its own entry through Get.
        /// </summary>
        public virtual string GetImportBackendDataVersionIncompatible(params object[] arguments)
        {
            return Get("ImportBackendData.VersionIncompatible", arguments);
        }
        public virtual string GetImportBackendDataVersionNotCompatible(params object[] arguments)
        {
            return Get("ImportBackendData.VersionNotCompatible", arguments);
        }
        /// <summary>
        /// The two Initialization keys, Register and Wizard, sit directly under "Initialization.".
        /// The "Register" segment is separate from "ImportBackendData.RegisterReady".
        /// </summary>
        public virtual string GetInitializationRegister(params object[] arguments)
        {
            return Get("Initialization.Register", arguments);
        }
        public virtual string GetInitializationWizard(params object[] arguments)
        {
            return Get("Initialization.Wizard", arguments);
        }
        /// <summary>
        /// Invoices keys fall into top-level "Invoices.*" entries and the nested
        /// "Invoices.Invoice.*" level that starts with GetInvoicesInvoiceAddAdditionalData. The
        /// doubled "InvoicesInvoice" in those method names is what marks the nested level.
        /// </summary>
        public virtual string GetInvoicesAddDescription(params object[] arguments)
        {
            return Get("Invoices.AddDescription", arguments);
        }
        public virtual string GetInvoicesAddDescriptionAlt(params object[] arguments)
        {
            return Get("Invoices.AddDescriptionAlt", arguments);
        }
        public virtual string GetInvoicesAddDiscount(params object[] arguments)
        {
            return Get("Invoices.AddDiscount", arguments);
        }
        public virtual string GetInvoicesAlreadyVoided(params object[] arguments)
        {
            return Get("Invoices.AlreadyVoided", arguments);
        }
        public virtual string GetInvoicesAmount(params object[] arguments)
        {
            return Get("Invoices.Amount", arguments);
        }
        public virtual string GetInvoicesAmountEntry(params object[] arguments)
        {
            return Get("Invoices.AmountEntry", arguments);
        }
        /// <summary>
        /// "Invoices.Cancel" and "Invoices.CancelInvoice" are distinct entries, and both are
        /// separate from "ImportBackendData.Cancel". Identical final segments under different
        /// prefixes never share an entry here.
        /// </summary>
        public virtual string GetInvoicesCancel(params object[] arguments)
        {
            return Get("Invoices.Cancel", arguments);
        }
        public virtual string GetInvoicesCancelInvoice(params object[] arguments)
        {
            return Get("Invoices.CancelInvoice", arguments);
        }
        public virtual string GetInvoicesCannotVoid(params object[] arguments)
        {
            return Get("Invoices.CannotVoid", arguments);
        }
        public virtual string GetInvoicesCard(params object[] arguments)
        {
            return Get("Invoices.Card", arguments);
        }
        public virtual string GetInvoicesCash(params object[] arguments)
        {
            return Get("Invoices.Cash", arguments);
        }
        /// <summary>
        /// The CashNotAllowed pair adds a nested level, "Invoices.CashNotAllowed.", holding a
        /// Message and a Title.
        /// </summary>
        public virtual string GetInvoicesCashNotAllowedMessage(params object[] arguments)
        {
            return Get("Invoices.CashNotAllowed.Message", arguments);
        }
        public virtual string GetInvoicesCashNotAllowedTitle(params object[] arguments)
        {
            return Get("Invoices.CashNotAllowed.Title", arguments);
        }
        public virtual string GetInvoicesChangeConsignmentNote(params object[] arguments)
        {
            return Get("Invoices.ChangeConsignmentNote", arguments);
        }
        public virtual string GetInvoicesChangeDiscount(params object[] arguments)
        {
            return Get("Invoices.ChangeDiscount", arguments);
        }
        public virtual string GetInvoicesChangeQuantity(params object[] arguments)
        {
            return Get("Invoices.ChangeQuantity", arguments);
        }
        public virtual string GetInvoicesChangeWorkOrder(params object[] arguments)
        {
            return Get("Invoices.ChangeWorkOrder", arguments);
        }
        public virtual string GetInvoicesConnectedDocumentNewInvoice(params object[] arguments)
        {
            return Get("Invoices.ConnectedDocumentNewInvoice", arguments);
        }
        public virtual string GetInvoicesConnectedDocumentNewInvoiceMessage(params object[] arguments)
        {
            return Get("Invoices.ConnectedDocumentNewInvoiceMessage", arguments);
        }
        public virtual string GetInvoicesConsignmentNote(params object[] arguments)
        {
            return Get("Invoices.ConsignmentNote", arguments);
        }
        public virtual string GetInvoicesContinueInvoice(params object[] arguments)
        {
            return Get("Invoices.ContinueInvoice", arguments);
        }
        public virtual string GetInvoicesCopyNumber(params object[] arguments)
        {
            return Get("Invoices.CopyNumber", arguments);
        }
        public virtual string GetInvoicesDate(params object[] arguments)
        {
            return Get("Invoices.Date", arguments);
        }
        public virtual string GetInvoicesDefaultPriceSegment(params object[] arguments)
        {
            return Get("Invoices.DefaultPriceSegment", arguments);
        }
        public virtual string GetInvoicesDeleteWorkOrder(params object[] arguments)
        {
            return Get("Invoices.DeleteWorkOrder", arguments);
        }
        public virtual string GetInvoicesDescription(params object[] arguments)
        {
            return Get("Invoices.Description", arguments);
        }
        public virtual string GetInvoicesDescriptionFooter(params object[] arguments)
        {
            return Get("Invoices.DescriptionFooter", arguments);
        }
        public virtual string GetInvoicesDescriptionHeader(params object[] arguments)
        {
            return Get("Invoices.DescriptionHeader", arguments);
        }
        public virtual string GetInvoicesDiscard(params object[] arguments)
        {
            return Get("Invoices.Discard", arguments);
        }
        public virtual string GetInvoicesDiscardAll(params object[] arguments)
        {
            return Get("Invoices.DiscardAll", arguments);
        }
        public virtual string GetInvoicesDiscardAllDialogMessage(params object[] arguments)
        {
            return Get("Invoices.DiscardAllDialog.Message", arguments);
        }
        public virtual string GetInvoicesDiscardAllDialogTitle(params object[] arguments)
        {
            return Get("Invoices.DiscardAllDialog.Title", arguments);
        }
        public virtual string GetInvoicesDiscount(params object[] arguments)
        {
            return Get("Invoices.Discount", arguments);
        }
        public virtual string GetInvoicesDiscountError(params object[] arguments)
        {
            return Get("Invoices.DiscountError", arguments);
        }
        /// <summary>
        /// The digit is part of the key. GetInvoicesDiscountPercentage2 always asks for
        /// "Invoices.DiscountPercentage2". No method takes an index, so choosing among the
        /// unnumbered key and the 1, 2 and 3 variants means calling a different method.
        /// </summary>
        public virtual string GetInvoicesDiscountPercentage(params object[] arguments)
        {
            return Get("Invoices.DiscountPercentage", arguments);
        }
        public virtual string GetInvoicesDiscountPercentage1(params object[] arguments)
        {
            return Get("Invoices.DiscountPercentage1", arguments);
        }
        public virtual string GetInvoicesDiscountPercentage2(params object[] arguments)
        {
            return Get("Invoices.DiscountPercentage2", arguments);
        }
        public virtual string GetInvoicesDiscountPercentage3(params object[] arguments)
        {
            return Get("Invoices.DiscountPercentage3", arguments);
        }
        public virtual string GetInvoicesDiscountShort(params object[] arguments)
        {
            return Get("Invoices.DiscountShort", arguments);
        }
        public virtual string GetInvoicesDiscountTooLowError(params object[] arguments)
        {
            return Get("Invoices.DiscountTooLowError", arguments);
        }
        public virtual string GetInvoicesDraftName(params object[] arguments)
        {
            return Get("Invoices.DraftName", arguments);
        }
        public virtual string GetInvoicesDrafts(params object[] arguments)
        {
            return Get("Invoices.Drafts", arguments);
        }
        /// <summary>
        /// "Invoices.Edit.Payment" is the only key under "Invoices.Edit." in this class. Its method
        /// name, GetInvoicesEditPayment, does not show that "Edit" is its own level.
        /// </summary>
        public virtual string GetInvoicesEditPayment(params object[] arguments)
        {
            return Get("Invoices.Edit.Payment", arguments);
        }
        public virtual string GetInvoicesEnterValue(params object[] arguments)
        {
            return Get("Invoices.EnterValue", arguments);
        }
        public virtual string GetInvoicesFinalAmount(params object[] arguments)
        {
            return Get("Invoices.FinalAmount", arguments);
        }
        public virtual string GetInvoicesFullVoiding(params object[] arguments)
        {
            return Get("Invoices.FullVoiding", arguments);
        }
        public virtual string GetInvoicesFullVoidPrompt(params object[] arguments)
        {
            return Get("Invoices.FullVoidPrompt", arguments);
        }
        public virtual string GetInvoicesFullVoidTitle(params object[] arguments)
        {
            return Get("Invoices.FullVoidTitle", arguments);
        }
        /// <summary>
        /// "Invoices.FURSLog" is a single entry under "Invoices.", separate from the four top-level
        /// "FURSLog.*" keys used for the log view's fields.
        /// </summary>
        public virtual string GetInvoicesFURSLog(params object[] arguments)
        {
            return Get("Invoices.FURSLog", arguments);
        }
        /// <summary>
        /// From here on, every method maps to a key under "Invoices.Invoice.".
        /// </summary>
        public virtual string GetInvoicesInvoiceAddAdditionalData(params object[] arguments)
        {
            return Get("Invoices.Invoice.AddAdditionalData", arguments);
        }
        public virtual string GetInvoicesInvoiceAdvanceWithNumber(params object[] arguments)
        {
            return Get("Invoices.Invoice.AdvanceWithNumber", arguments);
        }
        public virtual string GetInvoicesInvoiceAmount(params object[] arguments)
        {
            return Get("Invoices.Invoice.Amount", arguments);
        }
        public virtual string GetInvoicesInvoiceBeginNew(params object[] arguments)
        {
            return Get("Invoices.Invoice.BeginNew", arguments);
        }
        public virtual string GetInvoicesInvoiceBusinessPremise(params object[] arguments)
        {
            return Get("Invoices.Invoice.BusinessPremise", arguments);
        }
        public virtual string GetInvoicesInvoiceCashier(params object[] arguments)
        {
            return Get("Invoices.Invoice.Cashier", arguments);
        }
        public virtual string GetInvoicesInvoiceCloseCompound(params object[] arguments)
        {
            return Get("Invoices.Invoice.CloseCompound", arguments);
        }
        public virtual string GetInvoicesInvoiceCompound(params object[] arguments)
        {
            return Get("Invoices.Invoice.Compound", arguments);
        }
        public virtual string GetInvoicesInvoiceCopyItems(params object[] arguments)
        {
            return Get("Invoices.Invoice.CopyItems", arguments);
        }
        public virtual string GetInvoicesInvoiceCustomer(params object[] arguments)
        {
            return Get("Invoices.Invoice.Customer", arguments);
        }
        public virtual string GetInvoicesInvoiceCustomerAddress(params object[] arguments)
        {
            return Get("Invoices.Invoice.CustomerAddress", arguments);
        }
        public virtual string GetInvoicesInvoiceCustomerName(params object[] arguments)
        {
            return Get("Invoices.Invoice.CustomerName", arguments);
        }
        /// <summary>
        /// "Invoices.Invoice.Date" and the top-level "Invoices.Date" are separate keys, as are
        /// "Invoices.Invoice.Amount" and "Invoices.Amount". A maintainer moving text between them
        /// must change the resource entries, not just the call.
        /// </summary>
        public virtual string GetInvoicesInvoiceDate(params object[] arguments)
        {
            return Get("Invoices.Invoice.Date", arguments);
        }
        public virtual string GetInvoicesInvoiceDiscardError(params object[] arguments)
        {
            return Get("Invoices.Invoice.DiscardError", arguments);
        }
        public virtual string GetInvoicesInvoiceDiscardInvoice(params object[] arguments)
        {
            return Get("Invoices.Invoice.DiscardInvoice", arguments);
        }
        public virtual string GetInvoicesInvoiceDiscardInvoiceQuestion(params object[] arguments)
        {
            return Get("Invoices.Invoice.DiscardInvoiceQuestion", arguments);
        }
        /// <summary>
        /// The NoNumber variant is a separate key from DiscardInvoiceQuestion. The caller decides
        /// which question to show by calling one method or the other, not by passing an empty
        /// argument.
        /// </summary>
        public virtual string GetInvoicesInvoiceDiscardInvoiceQuestionNoNumber(params object[] arguments)
        {
            return Get("Invoices.Invoice.DiscardInvoiceQuestionNoNumber", arguments);
        }
        public virtual string GetInvoicesInvoiceDiscountNotMatch(params object[] arguments)
        {
            return Get("Invoices.Invoice.DiscountNotMatch", arguments);
        }
        public virtual string GetInvoicesInvoiceDisplayNumber(params object[] arguments)
        {
            return Get("Invoices.Invoice.DisplayNumber", arguments);
        }
        public virtual string GetInvoicesInvoiceEditConnectedInvoice(params object[] arguments)
        {
            return Get("Invoices.Invoice.EditConnectedInvoice", arguments);
        }
        public virtual string GetInvoicesInvoiceElectronicDeviceId(params object[] arguments)
        {
            return Get("Invoices.Invoice.ElectronicDeviceId", arguments);
        }
        public virtual string GetInvoicesInvoiceError(params object[] arguments)
        {
            return Get("Invoices.Invoice.Error", arguments);
        }
        public virtual string GetInvoicesInvoiceFilterInventoryOff(params object[] arguments)
        {
            return Get("Invoices.Invoice.FilterInventoryOff", arguments);
        }
        public virtual string GetInvoicesInvoiceFilterInventoryOn(params object[] arguments)
        {
            return Get("Invoices.Invoice.FilterInventoryOn", arguments);
        }
        public virtual string GetInvoicesInvoiceFinishCompound(params object[] arguments)
        {
            return Get("Invoices.Invoice.FinishCompound", arguments);
        }
        /// <summary>
        /// "Invoices.Invoice.FinishCompoundWithPrice" is its own entry, not FinishCompound with
        /// something appended. Any price value reaches Get only through the arguments array.
        /// </summary>
        public virtual string GetInvoicesInvoiceFinishCompoundWithPrice(params object[] arguments)
        {
            return Get("Invoices.Invoice.FinishCompoundWithPrice", arguments);
        }
        /// <summary>
        /// The last lookup in this class follows the same pattern: the fixed key
        /// "Invoices.Invoice.FinishCorrection" plus the caller's arguments go to Get, and its
        /// string is returned as is.
        /// </summary>
        public virtual string GetInvoicesInvoiceFinishCorrection(params object[] arguments)
        {
            return Get("Invoices.Invoice.FinishCorrection", arguments);
        }
    }
}
