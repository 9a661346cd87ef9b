/*
 * One payment toward a gift card. It holds the method both as a code and as an optional object.
 */
namespace miteRen.Common.DTOs;

public class GiftCardPaymentDto
{
    public string Id { get; set; } = string.Empty;

    public string PaymentMethod { get; set; } = string.Empty;

    public PaymentMethodDto? PaymentMethodObj { get; set; }

    public decimal? Amount { get; set; }

}
