/*
 * Describes a delivery note: header numbers and dates, payment terms, warehouses, booking
 * references, up to three document-level discounts, advances and its item list, with totals
 * computed on each read from Items and Advances. Payment terms are kept as two linked values, a
 * day count and a due date, and setting either one recalculates the other against DeliveryNoteDate
 * at that moment. Many references come as an object beside its Id, and several carry a
 * DeliveryNoteSuggestionSource next to them.
 */
using miteRen.Common.Enumerations;

namespace miteRen.Common.DTOs.Document.DeliveryNote
{
    public class DeliveryNoteDto : DocumentHeadDto
    {
        /// <summary>
        /// Backing state for the linked payment terms; paymentInDate stays null until one of the
        /// two setters runs, and until then the PaymentDate getter computes the date on each read.
        /// </summary>
        private int paymentInDays;
        private DateTime? paymentInDate;

        public int DeliveryNoteNumber { get; set; }

        public string? DeliveryNoteBackendNumber { get; set; }

        public DateTime DeliveryNoteDate { get; set; }

        public int Year { get; set; }

        public int PaymentInDays
        {
            get => paymentInDays;
            // The due date is fixed here from the current DeliveryNoteDate and is not refreshed if
            // that date changes later, so DeliveryNoteDate has to be set first: a note dated day D
            // with 30 days gives D plus 30.
            set
            {
                paymentInDays = value;
                paymentInDate = CalculatePaymentDate(DeliveryNoteDate, PaymentInDays);
            }
        }

        /// <summary>
        /// Valuta
        /// </summary>
        public DateTime PaymentDate
        {
            get => paymentInDate ?? CalculatePaymentDate(DeliveryNoteDate, PaymentInDays);
            set
            {
                paymentInDate = value;
                try
                {
                    // TimeSpan.Days keeps whole days only, truncating toward zero: a due date 30
                    // days and 12 hours after DeliveryNoteDate stores 30, and one 12 hours before
                    // it stores 0.
                    paymentInDays = value.Subtract(DeliveryNoteDate).Days;
                }
                catch (Exception)
                {
                    // Any exception leaves the day count at 0 while the due date keeps the
                    // assigned value.
                    paymentInDays = 0;
                }
            }
        }

        /// <summary>
        /// Clamps instead of throwing: more than 1,000,000 days returns DateTime.MaxValue at once,
        /// and an AddDays call that runs past the calendar range is caught, giving MaxValue for
        /// non-negative counts and MinValue for negative ones, so an unset DeliveryNoteDate
        /// (MinValue) with -5 days yields MinValue.
        /// </summary>
        private static DateTime CalculatePaymentDate(DateTime deliveryNoteDate, int paymentInDays)
        {
            try
            {
                const int maxPracticalDays = 1000000; // ~2736 years
                if (paymentInDays > maxPracticalDays)
                    return DateTime.MaxValue;

                return deliveryNoteDate.AddDays(paymentInDays);
            }
            catch
            {
                return paymentInDays >= 0 ? DateTime.MaxValue : DateTime.MinValue;
            }
        }

        public TransactionType TransactionType { get; set; }

        public ShopDto Shop { get; set; }

        public WarehouseDto Warehouse { get; set; }

        public WarehouseDto? ConsignmentWarehouse { get; set; }

        public string? ConsignmentWarehouseId { get; set; }

        public DeliveryNoteSuggestionSource ConsignmentWarehouseSource { get; set; }

        public SynchronizationStatus? SynchronizationStatus { get; set; }

        public string? PriceSegmentId { get; set; }

        public DeliveryNoteSuggestionSource PriceSegmentSource { get; set; }

        /// <summary>
        /// Rabat na otremin/deklaraciju u %
        /// </summary>
        public decimal? DiscountPercent { get; set; }

        /// <summary>
        /// Rabat na otremin/deklaraciju u vrednosti
        /// </summary>
        public decimal? DiscountInAmount { get; set; }

        /// <summary>
        /// Rabat na otremin/deklaraciju u %
        /// </summary>
        public decimal? DiscountPercent2 { get; set; }

        /// <summary>
        /// Rabat na otremin/deklaraciju u vrednosti
        /// </summary>
        public decimal? DiscountInAmount2 { get; set; }

        /// <summary>
        /// Rabat na otremin/deklaraciju u %
        /// </summary>
        public decimal? DiscountPercent3 { get; set; }

        /// <summary>
        /// Rabat na otremin/deklaraciju u vrednosti
        /// </summary>
        public decimal? DiscountInAmount3 { get; set; }

        /// <summary>
        /// Rabat dokumenta kao iznos(zbir iznosa rabata svake Stavke dokumenta)
        /// </summary>
        public decimal DiscountInAmountSum => Items.Sum(s => s.DiscountInAmount) ?? 0;

        /// <summary>
        /// Rabat dokumenta kao iznos(zbir iznosa 2. rabata svake Stavke dokumenta)
        /// </summary>
        public decimal DiscountInAmount2Sum => Items.Sum(s => s.DiscountInAmount2) ?? 0;

        /// <summary>
        /// Rabat dokumenta kao iznos(zbir iznosa 3. rabata svake Stavke dokumenta)
        /// </summary>
        public decimal DiscountInAmount3Sum => Items.Sum(s => s.DiscountInAmount3) ?? 0;

        public string? RecipientName { get; set; }

        public string? RecipientName2 { get; set; }

        public string? RecipientAddress { get; set; }

        public string? RecipientPost { get; set; }

        //Explanation Note
        public string? DeliveryNoteText { get; set; }

        //Document e.g. Limit
        public string? Document { get; set; }

        //Payer ClerkId
        public string? PayerId { get; set; }

        public string? PaymentMethodType { get; set; }

        public PaymentMethodTypeDto PaymentMethodTypeObj { get; set; }

        public AccountingBookGroupDto AccountingBookGroup { get; set; }

        public string? AccountingBookGroupId { get; set; }

        public DeliveryNoteSuggestionSource AccountingBookGroupSource { get; set; }

        public CostCenterDto CostCenter { get; set; }

        public string? CostCenterId { get; set; }

        public DeliveryNoteSuggestionSource CostCenterSource { get; set; }

        public CostUnitDto CostUnit { get; set; }

        public string? CostUnitId { get; set; }

        public ClerkDto Clerk { get; set; }

        public string? ClerkId { get; set; }

        public DeliveryNoteSuggestionSource ClerkSource { get; set; }

        public string? WorkOrder { get; set; }

        public AnalyticDto Analytic { get; set; }

        public string? AnalyticId { get; set; }

        public OrderBookDto OrderBook { get; set; }

        public string? OrderBookId { get; set; }

        public bool Consignation { get; set; }

        public string? InvoiceBookId { get; set; }

        public DeliveryNoteSuggestionSource InvoiceBookSource { get; set; }

        public List<AdvanceDto> Advances { get; set; } = new List<AdvanceDto>();

        /// <summary>
        /// True as soon as one advance is attached, whatever its amount.
        /// </summary>
        public bool HasAdvances => Advances.Count > 0;

        /// <summary>
        /// Advances whose Using is null count as 0 in the total.
        /// </summary>
        public decimal TotalAdvances => Advances.Sum(s => s.Using ?? 0);

        public bool CalculateFromVAT { get; set; }

        public string? DiscountGroup { get; set; }

        public DeliveryNoteSuggestionSource DiscountGroupSource { get; set; }

        public bool Invoiced { get; set; }

        public bool Locked { get; set; }

        /// <summary>
        /// Worked out when a note is loaded; not stored.
        /// </summary>
        public bool ShowCouponPaymentType { get; set; }

        /// <summary>
        /// Joins the premise and device identifiers from the base class with the note number, so
        /// P1, D2 and 15 give 'P1-D2-15'.
        /// </summary>
        public string DocumentNumber => $"{BusinessPremiseId}-{ElectronicDeviceId}-{DeliveryNoteNumber}";

        public List<DeliveryNoteItemDto> Items { get; set; } = new List<DeliveryNoteItemDto>();

        /// <summary>
        /// Sum skips items with a null Value and gives 0 for an empty item list.
        /// </summary>
        public decimal ValueFromItems => Items.Sum(s => s.Value) ?? 0;

        public decimal BaseValue => Items.Sum(s => s.BaseValue) ?? 0;

        /// <summary>
        /// Adds each item's ReturnFee times Quantity to BaseValue, and a null product counts as 0:
        /// BaseValue 100 plus one item with fee 0.10 and quantity 3 gives 100.30.
        /// </summary>
        public decimal TotalValue => BaseValue + Items.Sum(s => ((s.ReturnFee) * (s.Quantity)) ?? 0);

        public decimal TotalItems => Items.Sum(s => s.Quantity) ?? 0;

        public decimal? TotalPayment => ValueFromItems;

        public decimal? TotalAmount => Items.Sum(s => s.Value);

        public decimal? TotalAmountWithoutVAT => Items.Sum(s => s.ValueWithoutVAT);

        /// <summary>
        /// TotalValue (base plus return fees) minus the item value sum; with the figures above and
        /// item values totalling 90, the result is 10.30.
        /// </summary>
        public decimal? TotalDiscount => TotalValue - TotalPayment;

        public decimal? TotalVAT => Items.Sum(s => s.VATAmount);

        /// <summary>
        /// Returns the shop's Id, not a name field, or an empty string when Shop is null.
        /// </summary>
        public string ShopName => Shop?.Id ?? string.Empty;

        /// <summary>
        /// True only for a non-empty list where no item has a Quantity of zero or more: quantities
        /// -1 and -2 give true, -1 and 0 give false, and an item with null Quantity does not
        /// prevent a true result.
        /// </summary>
        public bool IsReturn => !Items.Any(f => f.Quantity >= 0) && Items.Count > 0;
    }
}
