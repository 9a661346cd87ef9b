/*
 * Gift card sale: the card data plus purchase amount, cashier, business premises, register entry
 * and the list of payments.
 */
namespace miteRen.Common.DTOs;

public class GiftCardSaleDto : GiftCardDto
{
    public decimal PurchaseAmount { get; set; }

    public string CashierName { get; set; } = string.Empty;

    public string BusinessPremise { get; set; } = string.Empty;

    public string RegisterEntryNumber { get; set; } = string.Empty;

    public List<GiftCardPaymentDto> Payments { get; set; } = [];
}
