/*
 * Delivery note data for registration, extended with a legal person.
 */
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.DeliveryNote;

namespace miteRen.Presentation.Client.Model.Register.DeliveryNote;

public class RegisterDeliveryNote : DeliveryNoteDto
{
    public LegalPersonDto LegalPerson { get; set; }
}
