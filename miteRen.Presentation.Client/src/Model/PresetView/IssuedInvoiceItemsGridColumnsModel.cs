/*
 * Defines the default column settings for a grid of RegisterInvoiceItem rows, with one
 * GridColumnSettingsModel per column. The constructor gives each column a preset view mode, an
 * order, the row field it reads and a dotted text key, plus width, CSS classes and column type
 * where they are passed. Every column is left-aligned. Item, DiscountPercent, Quantity, Value and
 * Unit use PresetViewMode.Simple; ItemCode, SerialNumber, Price and BatchNumber use
 * PresetViewMode.Extended.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Enumerations;
using miteRen.Presentation.Client.Model.Register;

namespace miteRen.Presentation.Client.Model.PresetView;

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

        // Orders run from 0 to 8 with no gaps or repeats. BatchNumber is assigned last and takes
        // 8, while SerialNumber takes 2, so the assignment order here is not the column order.
        ItemCode = new GridColumnSettingsModel(PresetViewMode.Extended, 0, "ItemCode", "Items.BarcodeOrID", textAlign: Telerik.Blazor.ColumnTextAlign.Left, itemClassName: "hCenter");
        Item = new GridColumnSettingsModel(PresetViewMode.Simple, 1, "Name", "Invoices.Item", textAlign: Telerik.Blazor.ColumnTextAlign.Left, itemClassName: "btnItemName");
        SerialNumber = new GridColumnSettingsModel(PresetViewMode.Extended, 2, "SerialNumber", "Items.SerialNumber", textAlign: Telerik.Blazor.ColumnTextAlign.Left, className: "hRight", itemClassName: "hCenter", columnType: ColumnType.Decimal);
        // Only DiscountPercent, Quantity, Value and Price pass a width. ItemCode, Item,
        // SerialNumber, Unit and BatchNumber leave the width to the constructor's default.
        DiscountPercent = new GridColumnSettingsModel(PresetViewMode.Simple, 3, "DiscountPercent", "Invoices.Discount", textAlign: Telerik.Blazor.ColumnTextAlign.Left, width: "100px", className: "hCenter", itemClassName: "iconBlueColor btnDiscount", columnType: ColumnType.Percentage);
        Quantity = new GridColumnSettingsModel(PresetViewMode.Simple, 4, "Quantity", "Invoices.Quantity", textAlign: Telerik.Blazor.ColumnTextAlign.Left, width: "170px", className: "hCenter", itemClassName: "btnItemQuantity", columnType: ColumnType.Decimal);
        Value = new GridColumnSettingsModel(PresetViewMode.Simple, 5, "Value", "Invoices.Value", textAlign: Telerik.Blazor.ColumnTextAlign.Left, width: "120px", className: "hRight", itemClassName: "hRight", columnType: ColumnType.Currency);
        Price = new GridColumnSettingsModel(PresetViewMode.Extended, 6, "Price", "Invoices.Price", textAlign: Telerik.Blazor.ColumnTextAlign.Left, width: "120px", className: "hRight", itemClassName: "hRight", columnType: ColumnType.Currency);
        // The property is Unit, but the row field it names is MeasurementUnit. In the same way,
        // Item reads Name.
        Unit = new GridColumnSettingsModel(PresetViewMode.Simple, 7, "MeasurementUnit", "Items.Unit", textAlign: Telerik.Blazor.ColumnTextAlign.Left);
        BatchNumber = new GridColumnSettingsModel(PresetViewMode.Extended, 8, "BatchNumber", "Items.BatchNumber", textAlign: Telerik.Blazor.ColumnTextAlign.Left, className: "hRight", itemClassName: "hCenter", columnType: ColumnType.Decimal);
    }
}
