/*
 * Describes an order book and the ids of the invoice book, cost center, price segments, business
 * premise and warehouses it points to. Id and Name carry GridColumn attributes, and IdName is
 * built on each read, so Id "01" with Name "Retail" gives "(01) Retail".
 */
using miteRen.Common.Attributes.CodeTableSearch;

namespace miteRen.Common.DTOs
{
    public class OrderBookDto
    {
        [GridColumn(Name = "OrderBook.Code")]
        public string Id { get; set; } = string.Empty;
        [GridColumn(Name = "OrderBook.Name")]
        public string Name { get; set; } = string.Empty;
        public string IdName => "(" + this.Id + ") " + Name;

        public string InvoiceBookId { get; set; } = string.Empty;
        public string AccountingBookGroupId { get; set; } = string.Empty;
        public string CostCenterId { get; set; } = string.Empty;
        public string PriceSegmentId { get; set; } = string.Empty;
        public string ActionPriceSegmentId { get; set; } = string.Empty;
        public string BusinessPremiseId { get; set; } = string.Empty;
        public string WarehouseId { get; set; } = string.Empty;
        public string ConsigmentWarehouseId { get; set; } = string.Empty;

        public bool Consignment { get; set; }
    }
}
