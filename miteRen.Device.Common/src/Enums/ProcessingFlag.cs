/*
 * Numbered from 1 with no zero member, so a default value matches no name.
 */
namespace miteRen.Device.Common.Enums
{
    public enum ProcessingFlag
    {
        Sber = 1,
        RadcomTransportationDeferredAuthorization = 2,
        SpecialReadCardRequest = 3,
        RemoveCardRequest = 4,
        RadcomTransportationTicketValidationCardRead = 5
    }
}
