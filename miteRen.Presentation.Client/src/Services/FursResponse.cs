/*
 * Result of one SendAsync call; its strings default to empty, never null.
 */
namespace miteRen.Presentation.Client.Services;

public sealed class FursResponse
{
    public bool IsSuccessful { get; init; }
    public string StatusCode { get; init; } = "";
    public string Content { get; init; } = "";
    public string ErrorMessage { get; init; } = "";
}
