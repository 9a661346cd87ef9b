// Stand-in for the Gmail API's message resource (Google.Apis.Gmail.v1.Data.Message, not served): the
// client passes none (the message goes as an RFC 822 upload), so it has no members.
namespace Google.Apis.Gmail.v1.Data;

public class Message
{
}
