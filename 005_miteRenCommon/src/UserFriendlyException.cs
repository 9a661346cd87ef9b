namespace miteRen.Common;

/// <summary>
/// An error with a message for the log (Message) and one to show the user (UserMessage).
/// </summary>
public class UserFriendlyException : Exception
{
    public UserFriendlyException(string message, string userMessage) : base(message)
    {
        UserMessage = userMessage;
    }

    public string UserMessage { get; }
}
