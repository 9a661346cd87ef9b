/*
 * Delivery note item for registration; it adds nothing to the inherited item fields.
 */
using miteRen.Common.DTOs.Document.DeliveryNote;

namespace miteRen.Presentation.Client.Model.Register.DeliveryNote;

public class RegisterDeliveryNoteItem : DeliveryNoteItemDto
{
}
