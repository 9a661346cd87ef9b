namespace miteRen.Common;

/// <summary>
/// An error whose UserMessage may be shown to the cashier as it is; Message keeps the details.
/// </summary>
public class UserFriendlyException : Exception
{
    public UserFriendlyException(string message, string userMessage) : base(message)
    {
        UserMessage = userMessage;
    }

    public string UserMessage { get; }
}
