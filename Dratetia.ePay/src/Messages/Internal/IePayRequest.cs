namespace Dratetia.ePay.Messages.Internal;

/// <summary>
/// Encode returns the message without any framing.
/// </summary>
internal interface IePayRequest
{
    string TerminalName { get; set; }
    string Encode();
}

/// <summary>
/// Marks a state check request, which may be resolved while a transaction is pending.
/// </summary>
internal interface ICheckStateReq
{
}
