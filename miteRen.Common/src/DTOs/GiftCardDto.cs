/*
 * Gift card document that extends DocumentHeadDto with a holder, a payment method, a validity
 * window, an active flag and starting and current amounts. The *Text properties give an IdName or
 * an empty string.
 */
using miteRen.Common.DTOs.Document;

namespace miteRen.Common.DTOs;

public class GiftCardDto : DocumentHeadDto
{
    public LegalPersonDto? LegalPerson { get; set; }

    public string LegalPersonText => LegalPerson != null ? LegalPerson.IdName : string.Empty;

    public PaymentMethodDto? PaymentMethod { get; set; }

    public string PaymentMethodText => PaymentMethod != null ? PaymentMethod.IdName : string.Empty;

    public DateTime? Created { get; set; }

    public DateTime? ValidFrom { get; set; }

    public DateTime? ValidTo { get; set; }

    public bool Active { get; set; }

    public decimal StartingAmount { get; set; }

    public decimal CurrentAmount { get; set; }

    public bool IsCardValid { get; set; }

    /// <summary>
    /// Returns Active only when ValidFrom is set, IsCardValid is true, and either ValidTo is null
    /// or ValidFrom precedes ValidTo and ValidTo is not before DateTime.Now. ValidFrom is never
    /// compared with the current time.
    /// </summary>
    public bool IsValid => ValidFrom != null && IsCardValid && (ValidTo == null || (ValidFrom < ValidTo && (ValidTo == null || ValidTo >= DateTime.Now))) ? this.Active : false;
}
