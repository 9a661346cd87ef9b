// Stand-in for the Gmail API client (Google.Apis.Gmail.v1, not served): Users.Messages.Send takes a
// message in RFC 822 form (Raw, base64url) and, instead of posting it to Google, saves it as .eml to
// the outbox folder (GMAIL_STANDIN_OUTBOX, default <temp>/gmail-standin); the sign-in credential in
// the initializer is kept but not used.
using Google.Apis.Services;

namespace Google.Apis.Gmail.v1;

public class GmailService : IDisposable
{
    public GmailService(BaseClientService.Initializer initializer)
    {
        Initializer = initializer;
        Users = new UsersResource();
    }

    public BaseClientService.Initializer Initializer { get; }

    public UsersResource Users { get; }

    public static string OutboxFolder =>
        Environment.GetEnvironmentVariable("GMAIL_STANDIN_OUTBOX") ?? Path.Combine(Path.GetTempPath(), "gmail-standin");

    public void Dispose() { }
}

public class UsersResource
{
    public MessagesResource Messages { get; } = new();

    public class MessagesResource
    {
        public SendRequest Send(Data.Message body, string userId) => new(body, userId);

        public class SendRequest(Data.Message body, string userId)
        {
            public async Task<Data.Message> ExecuteAsync(CancellationToken cancellationToken = default)
            {
                var raw = body.Raw.Replace('-', '+').Replace('_', '/');
                raw = raw.PadRight(raw.Length + (4 - raw.Length % 4) % 4, '=');
                var id = Guid.NewGuid().ToString("N");
                Directory.CreateDirectory(GmailService.OutboxFolder);
                await File.WriteAllBytesAsync(Path.Combine(GmailService.OutboxFolder, $"{userId}-{id}.eml"), Convert.FromBase64String(raw), cancellationToken);
                return new Data.Message { Id = id, ThreadId = id, Raw = body.Raw };
            }
        }
    }
}
