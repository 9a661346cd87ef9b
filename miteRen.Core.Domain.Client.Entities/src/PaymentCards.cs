/*
 * One payment method or card: a Name, a PaymentCardID, a TypeName beside the PaymentMethodType
 * enum, POS connection keywords, a card number, an IsCash flag and an int InputSequence; strings
 * start empty.
 */
using miteRen.Common.Interfaces;

namespace miteRen.Core.Domain.Client.Entities;

/// <summary>
/// Plačilna sredstva (payment methods and cards).
/// </summary>
public class PaymentCards : IEntityWithId<string>
{
    public string Id { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string PaymentCardID { get; set; } = string.Empty;
    public string TypeName { get; set; } = string.Empty;
    public miteRen.Common.Enumerations.PaymentMethodType Type { get; set; }
    public string PosConnectionKeywords { get; set; } = string.Empty;
    public string CardNumber { get; set; } = string.Empty;
    public bool IsCash { get; set; }
    public int InputSequence { get; set; }
}
