/*
 * Sources of a delivery note suggestion; None is 0, the default value.
 */
namespace miteRen.Common.Enumerations
{
    public enum DeliveryNoteSuggestionSource
    {
        None,
        Default,
        LegalPerson,
        OrderBook,
        Manual
    }
}
