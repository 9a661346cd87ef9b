namespace miteRen.Core.Application.Client.Common;

/// <summary>
/// Screens of the register in portrait layout.
/// </summary>
public enum RegisterPortraitState
{
    NewInvoice,
    SelectItems,
    InvoiceSummary,
    PaymentTypeSelection,
    PaymentEntry,
    PaymentFinished,
    IssuedInvoicesList,
    IssuedInvoice,
    PaymentChange,
    PartialVoid,
    DraftDocuments,
    Settings,
    SettingsTaxOffice,
    SettingsPrintersAndScanners,
    SettingsParameters,
    SettingsLanguages,
    SettingsUpgrade,
    Vouchers,
    Synchronization,
    IssuedDeliveryNotes,
    RegisterCashManagement,
    RegisterFinish,
    PdfPreview,
    RegisterCashEntries,
    RegisterCashierReportPdfPreview
}
