/*
 * Two enums with implicit values counted from 0 in declared order. PosActionGroupId names four
 * action groups. PosActionId names each point-of-sale command.
 */
namespace miteRen.Common.Enumerations
{
    public enum PosActionGroupId
    {
        Global,
        Register,
        Dialog,
        Message
    }

    /// <summary>
    /// Values are implicit, so inserting a member changes the number of every member after it. For
    /// example, ItemQuantity0 is 5 only because five members come before it.
    /// </summary>
    public enum PosActionId
    {
        Confirm,
        Cancel,
        NewInvoice,
        DevTools,
        DevOptions,
        /// <summary>
        /// ItemQuantity0 to ItemQuantity9 are consecutive, 5 to 14, so digit d maps to
        /// ItemQuantity0 + d; 3 gives ItemQuantity3, value 8.
        /// </summary>
        ItemQuantity0,
        ItemQuantity1,
        ItemQuantity2,
        ItemQuantity3,
        ItemQuantity4,
        ItemQuantity5,
        ItemQuantity6,
        ItemQuantity7,
        ItemQuantity8,
        ItemQuantity9,
        FinishInvoice,
        DiscardInvoice,
        FocusItemSearch,
        FocusLegalPerson,
        OpenDiscountDialog,
        RemoveLastItem,
        SetLastItemDiscount,
        EditItemData,
        SellVoucher,
        UseVoucher,
        PayCash,
        PayCard,
        ConfirmEnter,
        OpenRegister,
        FinishPayments,
        CopyItems,
        PayPOS,
        AdminAccess,
        MessageConfirm,
        MessageConfirmEnter,
        Fullscreen,
        KeyboardInputHandler,
        TechnicalCorrection,
        ChangeDocument,
        ViewEdit,
        ItemSetQuantity,
        /// <summary>
        /// _NewInvoice, __NewInvoice and ___NewInvoice are separate members with values 41, 42 and
        /// 43, not aliases of NewInvoice (2).
        /// </summary>
        _NewInvoice,
        __NewInvoice,
        ___NewInvoice,
        Invoice,
        Draft,
        Exit,
        DraftLoad,
        CancelFiscal,
        InvoicePDF,
        ReceiptOnline,
        SendInvoiceByEmail,
        ShowInvoiceDetail,
        OpenInvoiceList,
        OpenInvoiceListWithDate,
        SelectWhPriceType,
        SearchCustomerWindow,
        SelectItemLocation,
        IdItemSearchWindow,
        IdItemSearchWindowMNU,
        GtinItemSearchWindow,
        OpenInvoicesGroupByFiscalReceipt,
        PaymentReport,
        PaymentReportL2,
        ShortcutList,
        // Register header toolbar actions; no default shortcut is registered for them.
        ConnectedInvoice,
        ConnectFromSalesBook,
        SearchGiftCard,
        LoyalityCards,
        AddAdditionalData
    }
}
