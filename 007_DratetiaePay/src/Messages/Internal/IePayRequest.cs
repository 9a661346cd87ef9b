namespace Dratetia.ePay.Messages.Internal;

/// <summary>
/// Encode returns the message without any framing.
/// </summary>
internal interface IePayRequest
{
    string TerminalName { get; set; }
    string Encode();
}
