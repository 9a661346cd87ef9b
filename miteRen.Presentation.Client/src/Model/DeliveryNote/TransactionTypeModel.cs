/*
 * Pairs a TransactionType value with a display name that starts empty.
 */
using miteRen.Common.Enumerations;

namespace miteRen.Presentation.Client.Model.DeliveryNote;

public class TransactionTypeModel
{
    public TransactionType Id { get; set; }
    public string Name { get; set; } = string.Empty;
}
