/*
 * Values 0 to 9, skipping 3. Zero is FormatError, so an unset value reads as an error, not an
 * acceptance.
 */
namespace miteRen.Device.Common.Enums
{
    public enum TransactionFlag
    {
        FormatError = 0,
        TransactionAcceptedWithoutAuthorizationCode = 1,
        TransactionAcceptedWithAuthorization = 2,
        TransactionRefused = 4,
        TerminalID = 5,
        CommunicationError = 6,
        SleepMode = 7,
        PersonalVehicleCardData = 8,
        MifareCardApproachedToReader = 9
    }
}
