namespace miteRen.Common;

/// <summary>
/// An error with a second, localized message meant for the user; Message keeps the technical one.
/// </summary>
public class UserFriendlyException : Exception
{
    public UserFriendlyException(string message, string userMessage) : base(message)
    {
        UserMessage = userMessage;
    }

    public string UserMessage { get; }
}
