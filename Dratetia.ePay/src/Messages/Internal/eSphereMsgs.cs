/*
 * Request types that each turn their properties into one pipe-delimited line for the terminal.
 * Encode starts with TerminalName, then a three-digit operation code, then fields in fixed
 * positions. Unused positions stay as empty fields between consecutive pipes, and null strings or
 * a null BatchNumber become empty fields. GenericReq instead returns its Request text unchanged
 * and ignores TerminalName.
 */
namespace Dratetia.ePay.Messages.Internal;

#region Requests
internal class GenericReq : IePayRequest
{
    public string TerminalName { get; set; }
    public string Request { get; set; }

    public string Encode()
    {
        return Request;
    }
}
internal class DirectPaymentReq : IePayRequest
{
    public string TerminalName { get; set; }
    public int Amount { get; set; }
    public string TerminalLanguage { get; set; }
    public string AcquirerId { get; set; }

    public string Encode()
    {
        // Example: TerminalName "T1", Amount 1500, language "en" and AcquirerId "A" give
        // "T1|018||1500|||||en|A", with field 2 left empty.
        return string.Format("{0}|018||{1}|||||{2}|{3}", TerminalName, Amount, TerminalLanguage, AcquirerId);
    }
}
internal class DirectPaymentInquiryReq : IePayRequest
{
    public string TerminalName { get; set; }
    public string DirectPaymentUUID { get; set; }

    public string Encode()
    {
        return TerminalName + "|048|" + DirectPaymentUUID;
    }
}
internal class SolnenorBalanceInquiryReq : IePayRequest
{
    public string TerminalName { get; set; }
    public string TerminalLanguage { get; set; }
    public string EncryptionKey { get; set; }

    public string Encode()
    {
        return $"{TerminalName}|102|{TerminalLanguage}|{EncryptionKey}";
    }
}
internal class SolnenorBalanceModifyReq : IePayRequest
{
    public string TerminalName { get; set; }
    public string TerminalLanguage { get; set; }
    public string EncryptionKey { get; set; }
    public int Amount { get; set; }
    public int EcrId { get; set; }
    public string EcrData { get; internal set; }
    public string CardUIDCheck { get; internal set; }
    public int CashoutFlag { get; internal set; }
    public string CardPayloadBase64 { get; internal set; }

    public string Encode()
    {
        // Field positions: key at 3, Amount 4, EcrId 5, EcrData 6, CardUIDCheck 7, CashoutFlag 8,
        // payload 9.
        return $"{TerminalName}|103|{TerminalLanguage}|{EncryptionKey}|{Amount}|{EcrId}|{EcrData}|{CardUIDCheck}|{CashoutFlag}|{CardPayloadBase64}";
    }
}
internal class SolnenorRetryWriteReq : IePayRequest
{
    public string TerminalName { get; set; }
    public string TerminalLanguage { get; set; }
    public string EncryptionKey { get; set; }
    public string CardUID { get; internal set; }
    public string CardPayloadBase64 { get; internal set; }
    public string Encode()
    {
        // Keeps the positions used by code 103, leaving fields 4 to 6 and 8 empty, so CardUID is
        // at 7 and the payload at 9.
        return $"{TerminalName}|106|{TerminalLanguage}|{EncryptionKey}||||{CardUID}||{CardPayloadBase64}";
    }
}
internal class SolnenorResetCardReq : IePayRequest
{
    public string TerminalName { get; set; }
    public string TerminalLanguage { get; set; }
    public string EncryptionKey { get; set; }

    public int Amount { get; set; }
    public int EcrId { get; set; }
    public string EcrData { get; internal set; }

    public string Encode()
    {
        // Fills the same first seven positions as code 103, with nothing after EcrData.
        return $"{TerminalName}|104|{TerminalLanguage}|{EncryptionKey}|{Amount}|{EcrId}|{EcrData}";
    }
}
internal class LoyaltyCardReadReq : IePayRequest
{
    public string TerminalName { get; set; }
    public string TerminalLanguage { get; set; }
    public int CardDataType { get; set; }

    public string Encode()
    {
        return $"{TerminalName}|105|{TerminalLanguage}|{CardDataType}";
    }
}
internal class MonriLoyaltyBalanceReq : IePayRequest
{
    public string TerminalName { get; set; }
    public string TerminalLanguage { get; set; }
    public string CustomEcrPayload { get; set; }
    public string CustomEcrRequestData { get; set; }

    /// <summary>
    /// Encode is virtual, so a subclass can change the line; language sits at field 8, the payload
    /// at 13 and the request data at 17.
    /// </summary>
    public virtual string Encode()
    {
        return $"{TerminalName}|111|||||||{TerminalLanguage}|||||{CustomEcrPayload}||||{CustomEcrRequestData}";
    }
}
internal class MonriLoyaltyActivateReq : IePayRequest
{
    public string TerminalName { get; set; }
    public string TerminalLanguage { get; set; }
    public string CustomEcrPayload { get; set; }
    public string CustomEcrRequestData { get; set; }

    public virtual string Encode()
    {
        return $"{TerminalName}|117|||||||{TerminalLanguage}|||||{CustomEcrPayload}||||{CustomEcrRequestData}";
    }
}
internal class MonriLoyaltyTopupReq : IePayRequest
{
    public string TerminalName { get; set; }
    public int Amount1 { get; set; }
    public string TerminalLanguage { get; set; }
    public string CustomEcrPayload { get; set; }
    public string CustomEcrRequestData { get; set; }

    public virtual string Encode()
    {
        // The amount is at field 3, with field 2 empty; the remaining positions match the balance
        // request.
        return $"{TerminalName}|112||{Amount1}|||||{TerminalLanguage}|||||{CustomEcrPayload}||||{CustomEcrRequestData}";
    }
}
internal class MonriLoyaltyPayoutReq : IePayRequest
{
    public string TerminalName { get; set; }
    public int Amount1 { get; set; }
    public string TerminalLanguage { get; set; }
    public string CustomEcrPayload { get; set; }
    public string CustomEcrRequestData { get; set; }

    public virtual string Encode()
    {
        return $"{TerminalName}|118||{Amount1}|||||{TerminalLanguage}|||||{CustomEcrPayload}||||{CustomEcrRequestData}";
    }
}
internal class MonriLoyaltyPaymentReq : IePayRequest
{
    public string TerminalName { get; set; }
    public int Amount1 { get; set; }
    public string TerminalLanguage { get; set; }
    public string CustomEcrPayload { get; set; }
    public string CustomEcrRequestData { get; set; }

    public virtual string Encode()
    {
        return $"{TerminalName}|113||{Amount1}|||||{TerminalLanguage}|||||{CustomEcrPayload}||||{CustomEcrRequestData}";
    }
}
internal class MonriLoyaltyVoidReq : IePayRequest
{
    public string TerminalName { get; set; }
    public int InvoiceNumber { get; set; }
    public string TerminalLanguage { get; set; }
    public string CustomEcrPayload { get; set; }
    public string CustomEcrRequestData { get; set; }

    public virtual string Encode()
    {
        // The invoice number takes field 2, and language stays at field 8 as in the other requests
        // of this group.
        return $"{TerminalName}|114|{InvoiceNumber}||||||{TerminalLanguage}|||||{CustomEcrPayload}||||{CustomEcrRequestData}";
    }
}
internal class MokAccountQueryReq : IePayRequest
{
    public string TerminalName { get; set; }

    public string Encode()
    {
        return TerminalName + "|115";
    }
}
internal class TerminalGetBatchReportDataReq : IePayRequest
{
    public string TerminalName { get; set; }

    public string HostName { get; set; }

    public int? BatchNumber { get; set; }

    public string Encode()
    {
        // A null BatchNumber leaves the last field empty, e.g. "T1|055|H|".
        return string.Format($"{TerminalName}|055|{HostName}|{BatchNumber}");
    }
}
internal class TerminalGetReportXDataReq : IePayRequest
{
    public string TerminalName { get; set; }

    public string Encode()
    {
        return string.Format(TerminalName + "|056");
    }
}

internal class TrConfirmReq : IePayRequest
{
    public string TerminalName { get; set; }
    public int InvoiceNumber { get; set; }
    public bool Confirm { get; set; }

    public string Encode()
    {
        // The flag is sent as 1 or 0, e.g. "T1|030|42|1" confirms invoice 42.
        return string.Format("{0}|030|{1}|{2}", TerminalName, InvoiceNumber, Confirm ? 1 : 0);
    }
}
#endregion
