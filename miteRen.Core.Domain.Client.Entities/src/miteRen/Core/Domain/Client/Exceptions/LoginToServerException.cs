/*
 * Exception whose message constructor also copies the message into ServerMessage; the
 * parameterless constructor leaves ServerMessage null.
 */
namespace miteRen.Core.Domain.Client.Exceptions;

public class LoginToServerException : Exception
{
    public LoginToServerException()
    {
    }

    public LoginToServerException(string message) :
        base(message)
    {
        ServerMessage = message;
    }

    public string? ServerMessage { get; set; }
}
