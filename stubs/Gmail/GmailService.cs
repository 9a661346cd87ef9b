// Stand-in for the Gmail API client (Google.Apis.Gmail.v1, not served): Users.Messages.Send uploads a
// message in RFC 822 form and, instead of posting it to Google, saves it as .eml to the outbox folder
// (GMAIL_STANDIN_OUTBOX, default <temp>/gmail-standin); the sign-in credential in the initializer is
// kept but not used.
using Google.Apis.Services;
using Google.Apis.Upload;

namespace Google.Apis.Gmail.v1;

public class GmailService : IDisposable
{
    public GmailService(BaseClientService.Initializer initializer)
    {
        Initializer = initializer;
    }

    public BaseClientService.Initializer Initializer { get; }

    public UsersResource Users { get; } = new();

    public static string OutboxFolder =>
        Environment.GetEnvironmentVariable("GMAIL_STANDIN_OUTBOX") ?? Path.Combine(Path.GetTempPath(), "gmail-standin");

    public void Dispose() { }
}

public class UsersResource
{
    public MessagesResource Messages { get; } = new();

    public class MessagesResource
    {
        public SendMediaUpload Send(Data.Message body, string userId, Stream stream, string contentType) => new(userId, stream);

        public class SendMediaUpload(string userId, Stream stream)
        {
            public async Task<IUploadProgress> UploadAsync(CancellationToken cancellationToken = default)
            {
                try
                {
                    Directory.CreateDirectory(GmailService.OutboxFolder);
                    stream.Position = 0;
                    await using var file = File.Create(Path.Combine(GmailService.OutboxFolder, $"{userId}-{Guid.NewGuid():N}.eml"));
                    await stream.CopyToAsync(file, cancellationToken);
                    return new Progress(UploadStatus.Completed, file.Length, null);
                }
                catch (Exception ex)
                {
                    return new Progress(UploadStatus.Failed, 0, ex);
                }
            }
        }

        private sealed record Progress(UploadStatus Status, long BytesSent, Exception? Exception) : IUploadProgress;
    }
}
