// Stand-in for the Gmail API's message resource (Google.Apis.Gmail.v1.Data.Message, not served).
namespace Google.Apis.Gmail.v1.Data;

public class Message
{
    public string Id { get; set; } = string.Empty;
    public string ThreadId { get; set; } = string.Empty;
    /// <summary>The whole message in RFC 822 form, base64url-encoded.</summary>
    public string Raw { get; set; } = string.Empty;
}
