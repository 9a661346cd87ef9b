using miteRen.Common.DTOs;
using miteRen.Common.Enumerations;
using miteRen.Presentation.Client.Model.Register;

namespace miteRen.Presentation.Client.Model.PresetView;

/// <summary>
/// Column layout for the issued-invoice items grid. Each entry gives the view mode it shows in, its
/// position, the bound field name and a localisation key for the header.
/// </summary>
[Serializable]
public class IssuedInvoiceItemsGridColumnsModel : GridModel<RegisterInvoiceItem>
{
    public GridColumnSettingsModel ItemCode { get; set; }
    public GridColumnSettingsModel Item { get; set; }
    public GridColumnSettingsModel SerialNumber { get; set; }
    public GridColumnSettingsModel BatchNumber { get; set; }
    public GridColumnSettingsModel DiscountPercent { get; set; }
    public GridColumnSettingsModel Quantity { get; set; }
    public GridColumnSettingsModel Value { get; set; }
    public GridColumnSettingsModel Price { get; set; }
    public GridColumnSettingsModel Unit { get; set; }

    public IssuedInvoiceItemsGridColumnsModel()
    {

        // The order numbers run 0 to 8 and are independent of the property order. Batch number is
        // declared fourth but placed last at 8.
        ItemCode = new GridColumnSettingsModel(PresetViewMode.ONLY_EXTENDED, 0, "ItemCode", "Items.BarcodeOrID", columnTextAlign: Telerik.Blazor.ColumnTextAlign.Left, rowClass: "hCenter");
        Item = new GridColumnSettingsModel(PresetViewMode.ALL, 1, "Name", "Invoices.Item", columnTextAlign: Telerik.Blazor.ColumnTextAlign.Left, rowClass: "btnItemName");
        // Serial and batch numbers are typed as integer columns while their cells are centred and
        // their headers right-aligned.
        SerialNumber = new GridColumnSettingsModel(PresetViewMode.ONLY_EXTENDED, 2, "SerialNumber", "Items.SerialNumber", columnTextAlign: Telerik.Blazor.ColumnTextAlign.Left, headerClass: "hRight", rowClass: "hCenter", columnType: ColumnType.NUMERIC_INTEGER);
        // Discount, quantity and value use different numeric types: a plain double, three decimals
        // for quantity and two for money.
        DiscountPercent = new GridColumnSettingsModel(PresetViewMode.ALL, 3, "DiscountPercent", "Invoices.Discount", columnTextAlign: Telerik.Blazor.ColumnTextAlign.Left, width: "100px", headerClass: "hCenter", rowClass: "iconBlueColor btnDiscount", columnType: ColumnType.NUMERIC_DOUBLE);
        Quantity = new GridColumnSettingsModel(PresetViewMode.ALL, 4, "Quantity", "Invoices.Quantity", columnTextAlign: Telerik.Blazor.ColumnTextAlign.Left, width: "170px", headerClass: "hCenter", rowClass: "btnItemQuantity", columnType: ColumnType.NUMERIC_3RD_DECIMAL);
        Value = new GridColumnSettingsModel(PresetViewMode.ALL, 5, "Value", "Invoices.Value", columnTextAlign: Telerik.Blazor.ColumnTextAlign.Left, width: "120px", headerClass: "hRight", rowClass: "hRight", columnType: ColumnType.NUMERIC_2ND_DECIMAL);
        // Price is shown only in the extended view, so the simple view shows value without a unit
        // price.
        Price = new GridColumnSettingsModel(PresetViewMode.ONLY_EXTENDED, 6, "Price", "Invoices.Price", columnTextAlign: Telerik.Blazor.ColumnTextAlign.Left, width: "120px", headerClass: "hRight", rowClass: "hRight", columnType: ColumnType.NUMERIC_2ND_DECIMAL);
        Unit = new GridColumnSettingsModel(PresetViewMode.ALL, 7, "MeasurementUnit", "Items.Unit", columnTextAlign: Telerik.Blazor.ColumnTextAlign.Left);
        BatchNumber = new GridColumnSettingsModel(PresetViewMode.ONLY_EXTENDED, 8, "BatchNumber", "Items.BatchNumber", columnTextAlign: Telerik.Blazor.ColumnTextAlign.Left, headerClass: "hRight", rowClass: "hCenter", columnType: ColumnType.NUMERIC_INTEGER);
    }
}
