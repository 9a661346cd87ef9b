using miteRen.Common.Interfaces;

namespace miteRen.Core.Domain.Client.Entities
{
    /// <summary>
    /// Knjiga naročilnic
    /// </summary>
    public class OrderBook : IEntityWithId<string>
    {
        /// <summary>
        /// The Id has no default, so it must be set before the order book is stored.
        /// </summary>
        public string Id { get; set; } = string.Empty;
        /// <summary>
        /// Ime
        /// </summary>
        public string Name { get;  set; } = string.Empty;
        /// <summary>
        /// Knjiga računov
        /// </summary>
        public string InvoiceBookId { get; set; } = string.Empty;
        /// <summary>
        /// Knjiga skupine urednikov .
        /// </summary>
        public string AccountingBookGroupId { get;  set; } = string.Empty;
        /// <summary>
        /// Codes of the cost center, price segments and business premise used for orders from this
        /// book; empty means none.
        /// </summary>
        public string CostCenterId { get;  set; } = string.Empty;
        public string PriceSegmentId { get;  set; } = string.Empty;
        public string ActionPriceSegmentId { get;  set; } = string.Empty;
        public string BusinessPremiseId { get;  set; } = string.Empty;

        /// <summary>
        /// Šifra  skladiša
        /// </summary>
        public string WarehouseId { get;  set; } = string.Empty;
        /// <summary>
        /// Konsignacijsko skladišče
        /// </summary>
        public string ConsigmentWarehouseId { get;  set; } = string.Empty;
        /// <summary>
        /// When true, sales from this book draw on ConsigmentWarehouseId.
        /// </summary>
        public bool Consignment { get; set; }
    }
}
