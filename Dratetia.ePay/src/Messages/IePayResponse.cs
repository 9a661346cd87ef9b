namespace Dratetia.ePay.Messages;

/// <summary>
/// Async messages report status in the middle of a request; the terminating one ends it.
/// </summary>
public interface IePayResponse
{
    string ActualMessage { get; }
    void Decode(string msg);
    bool IsTerminatingMessage { get; }
    bool IsAsyncMessage { get; }
}

/// <summary>
/// An unsolicited status message from the terminal (info, card reader, pin pad, amount confirmation).
/// </summary>
public interface IePayAsnycMessage : IePayResponse
{
}
