/*
 * Defines the default column settings for the item grid, whose rows are RegisterDataGridItem. Each
 * column gets a preset view mode, an order from 0 to 11, a field path and a dotted text key. Most
 * paths start with "Item." and reach into a nested object, while BarcodeOrId, Inventory and
 * ItemType read the row directly. The empty object initializers after each constructor call set
 * nothing beyond what the constructor does.
 */
using miteRen.Common.Enumerations;
using miteRen.Presentation.Client.Model.Register;

namespace miteRen.Presentation.Client.Model.PresetView
{
    [Serializable]
    public class ItemGridColumnsModel: GridModel<RegisterDataGridItem>
    {
        public GridColumnSettingsModel BarcodeOrId { get; set; }
        public GridColumnSettingsModel ItemName { get; set; }
        public GridColumnSettingsModel ItemName2 { get; set; }
        public GridColumnSettingsModel Price { get; set; }
        public GridColumnSettingsModel PurchasePrice { get; set; }
        public GridColumnSettingsModel Inventory { get; set; }
        public GridColumnSettingsModel ItemGroupName { get; set; }
        public GridColumnSettingsModel EAN { get; set; }
        public GridColumnSettingsModel Unit { get; set; }
        public GridColumnSettingsModel ItemType { get; set; }
        public GridColumnSettingsModel Consignator { get; set; }
        public GridColumnSettingsModel Supplier { get; set; }

        public ItemGridColumnsModel() {
            BarcodeOrId = new GridColumnSettingsModel(PresetViewMode.Simple, 0, "BarcodeOrId","Items.BarcodeOrID") {
                
            };
            ItemName = new GridColumnSettingsModel(PresetViewMode.Simple, 1, "Item.Name","Items.Name") {
                
            };
            ItemName2 = new GridColumnSettingsModel(PresetViewMode.Simple, 2, "Item.Name2", "Items.Name2") {
                
            };
            // Price, Inventory and PurchasePrice share the same settings: format "{0:F2}", width
            // 130px and right alignment. That format shows 12.5 as "12.50". The other columns pass
            // none of these three settings.
            Price = new GridColumnSettingsModel(PresetViewMode.Simple, 3, "Item.Price","Items.Price",displayFormat:"{0:F2}",width:"130px",textAlign: Telerik.Blazor.ColumnTextAlign.Right) {
                
            };
            Inventory = new GridColumnSettingsModel(PresetViewMode.Simple, 4, "Inventory", "Items.Stock", displayFormat: "{0:F2}", width:"130px",textAlign: Telerik.Blazor.ColumnTextAlign.Right) {

            };
            ItemGroupName = new GridColumnSettingsModel(PresetViewMode.Simple, 5, "Item.ItemGroup.Name", "Items.GroupName") {
                
            };
            // EAN, Unit, Consignator and Supplier use PresetViewMode.Extended; the other eight
            // columns use PresetViewMode.Simple. The EAN column reads the path Item.Barcode.
            EAN = new GridColumnSettingsModel(PresetViewMode.Extended, 6, "Item.Barcode", "Items.Barcode") {
                
            };
            Unit = new GridColumnSettingsModel(PresetViewMode.Extended, 7, "Item.MeasurementUnit", "Items.Unit") {
                
            };
            ItemType = new GridColumnSettingsModel(PresetViewMode.Simple, 8, "ItemType", "Items.Type") {

            };
            Consignator = new GridColumnSettingsModel(PresetViewMode.Extended, 9, "Item.Consignator", "Items.Consignator") {
                
            };
            Supplier = new GridColumnSettingsModel(PresetViewMode.Extended, 10, "Item.Supplier", "Items.Supplier") {
                
            };
            // PurchasePrice is declared fifth but takes order 11, after Supplier, so declaration
            // order does not decide column order.
            PurchasePrice = new GridColumnSettingsModel(PresetViewMode.Simple, 11, "Item.PurchasePrice", "Items.PurchasePrice",displayFormat: "{0:F2}", width:"130px",textAlign: Telerik.Blazor.ColumnTextAlign.Right) {

            };
        }
    }
}
