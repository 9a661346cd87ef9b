/*
 * Pairs a VAT rate identifier with an amount, both set by the constructor.
 */
namespace miteRen.Presentation.Client.Model.Register;

public class VATRatesWithAmounts
{
    public VATRatesWithAmounts(string vatRateId, decimal amount)
    {
        VATRateId = vatRateId;
        Amount = amount;
    }

    public string VATRateId { get; set; }
    public decimal Amount { get; set; }
}
