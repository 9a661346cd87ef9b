/*
 * Exception with a message and an optional Title; only the two-argument constructor sets Title,
 * otherwise it stays null.
 */
namespace miteRen.Core.Domain.Client.Exceptions;

public class NoInternetAccessException : Exception
{
    public NoInternetAccessException(string title, string message) : base(message)
    {
        Title = title;
    }

    public NoInternetAccessException(string message) : base(message)
    {
    }

    public string? Title { get; set; }
}
