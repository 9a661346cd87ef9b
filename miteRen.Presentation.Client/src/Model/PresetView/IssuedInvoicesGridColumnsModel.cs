/*
 * Defines the default column settings for a grid of InvoiceDto rows. Each column gets a preset
 * view mode, an order from 0 to 6, the field it reads and a dotted text key. Every column except
 * PaymentMehtods uses PresetViewMode.Simple. Most fields come from nameof, so renaming the
 * InvoiceDto member keeps them in step. FURSNumber and ReferenceNumber instead use the literal
 * strings "GetFURSNumber" and "GetReferenceNumber", which a rename would not update.
 */
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using Telerik.Blazor;

namespace miteRen.Presentation.Client.Model.PresetView;

[Serializable]
public class IssuedInvoicesGridColumnsModel : GridModel<InvoiceDto>
{
    public GridColumnSettingsModel FURSNumber { get; set; }
    public GridColumnSettingsModel InternalNumber { get; set; }
    public GridColumnSettingsModel ReferenceNumber { get; set; }
    public GridColumnSettingsModel IssueDateTime { get; set; }
    public GridColumnSettingsModel CustomerName { get; set; }
    public GridColumnSettingsModel TotalPayment { get; set; }
    public GridColumnSettingsModel PaymentMehtods { get; set; }
    public IssuedInvoicesGridColumnsModel()
    {
        // Every column receives this same 250 in its eighth argument. The other column models pass
        // a string width by name instead.
        int width = 250;
        FURSNumber = new GridColumnSettingsModel(PresetViewMode.Simple, 0, "GetFURSNumber", "Invoices.Invoice.FURSNumber", null, null, null, width);
        InternalNumber = new GridColumnSettingsModel(PresetViewMode.Simple, 1, nameof(InvoiceDto.InternalNumber), "Invoices.Invoice.Number", null, null, null, width);
        ReferenceNumber = new GridColumnSettingsModel(PresetViewMode.Simple, 2, "GetReferenceNumber", "Invoices.Invoice.ReferencedInvoice", null, null, null, width);
        IssueDateTime = new GridColumnSettingsModel(PresetViewMode.Simple, 3, nameof(InvoiceDto.IssueDateTime), "Invoices.Invoice.Date", null, null, null, width);
        CustomerName = new GridColumnSettingsModel(PresetViewMode.Simple, 4, nameof(InvoiceDto.CustomerName), "Invoices.Invoice.Customer", null, null, null, width);
        // Only TotalPayment sets a format: "N2" shows two decimals with group separators, so
        // 1234.5 appears as 1,234.50. It is also right-aligned and gets an item class.
        TotalPayment = new GridColumnSettingsModel(PresetViewMode.Simple, 5, nameof(InvoiceDto.TotalPayment), "Invoices.Invoice.Amount", "N2", ColumnTextAlign.Right, null, width, itemClassName: "TotalPayment");
        // The property is named PaymentMehtods, while the field it reads is
        // InvoiceDto.PaymentMethods.
        PaymentMehtods = new GridColumnSettingsModel(PresetViewMode.Extended, 6, nameof(InvoiceDto.PaymentMethods), "Invoices.Invoice.PaymentMethods", null, null, null, width);
    }
}
