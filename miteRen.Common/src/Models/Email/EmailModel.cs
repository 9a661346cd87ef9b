/*
 * Models for outgoing email. EmailModel describes a message to compose, and MailMessage is a
 * queued unit with recipients, attachments and bookkeeping. MailMessage also carries a
 * ManualResetEventSlim that connects two parties: one caller awaits GetResultAsync while another
 * calls SetResultAndSignal to store a MailResult and release the wait. MailResult records the
 * status, the text, an optional message ID and the provider. An EmailAttachment may own a Stream,
 * which its finalizer disposes.
 */
using miteRen.Common.Enumerations;
using miteRen.Common.Enumerations.Email;

namespace miteRen.Common.Models.Email
{
    public class EmailAttachment
    {
        public string File { get; set; } = string.Empty;

        public string Name { get; set; } = string.Empty;

        public Stream? Stream { get; set; }

        public int DBID { get; set; }

        /// <summary>
        /// When the attachment is finalized, any stream it still holds is disposed. A stream that
        /// is shared elsewhere will be closed at that point as well.
        /// </summary>
        ~EmailAttachment()
        {
            Stream?.Dispose();
        }
    }

    public class EmailModel
    {
        public bool IsHtml { get; set; }

        public string SenderName { get; set; } = string.Empty;

        public string SenderEmail { get; set; } = string.Empty;

        public List<string> ToEmailAddresses { get; set; } = [];

        public List<string> CCEmailAddresses { get; set; } = [];

        public List<string> BCCEmailAddresses { get; set; } = [];

        public List<EmailAttachment> EmailAttachments { get; set; } = [];

        public string Subject { get; set; } = string.Empty;

        public string Body { get; set; } = string.Empty;
    }

    public class MailerMessageData
    {
        public MailerMessageType MessageType { get; set; }

        public int Leto { get; set; }

        public int Stevilka { get; set; }

        public string CStevilka { get; set; } = string.Empty;

        public int Stevilka2 { get; set; }

        public int Tip { get; set; }

        public int Tip2 { get; set; }

        public int Sifra { get; set; }
    }

    public class MailMessage
    {
        public MailMessage()
        {
            // The "N" format gives 32 hex digits with no dashes, so every message gets a distinct
            // compact ID.
            Id = Guid.NewGuid().ToString("N");
            // The event starts unsignaled, so GetResultAsync blocks until SetResultAndSignal or
            // the finalizer sets it.
            ProcessedEvent = new ManualResetEventSlim(false);
        }

        public string Id { get; set; }

        public string Sender { get; set; } = string.Empty;

        public bool CustomSender { get; set; }

        public List<string> RecipTo { get; set; } = [];

        public List<string> RecipCC { get; set; } = [];

        public List<string> RecipBCC { get; set; } = [];

        public string Subject { get; set; } = string.Empty;

        public string Body { get; set; } = string.Empty;

        public bool IsHtmlBody { get; set; }

        public bool Priority { get; set; }

        public List<EmailAttachment> Attachments { get; set; } = [];

        public bool Test { get; set; }

        public string Uporabnik { get; set; } = string.Empty;

        public int ErrCount { get; set; }

        public DateTime Added { get; set; }

        /// <summary>
        /// Predstavlja vrednost true, ko se mail posilja
        /// </summary>
        public bool Sending { get; set; }

        public MailerMessageData? Data { get; set; }

        /// <summary>
        /// Hranimo tukaj rezultat
        /// </summary>
        public MailResult? Result { get; private set; }

        /// <summary>
        /// Nastavi rezultat in prozi event, ki naj ga caka thread
        /// </summary>
        public void SetResultAndSignal(MailResult result)
        {
            // Result is stored before the event is set, so a waiter woken by Set reads the new
            // value rather than null.
            Result = result;
            ProcessedEvent.Set();
        }

        /// <summary>
        /// Caka 
        /// </summary>
        public async Task<MailResult?> GetResultAsync(TimeSpan? timeout = null, CancellationToken? token = null)
        {
            // The blocking Wait runs on a thread-pool thread so the awaiting caller is not
            // blocked. The overload is chosen by which arguments are given: a 5-second timeout
            // with no token calls Wait(5s). If the timeout elapses, Wait returns false and Result
            // is returned as it stands, which may still be null. A cancelled token makes Wait
            // throw OperationCanceledException.
            return await Task.Run(() =>
            {
                if (timeout.HasValue)
                    if(token.HasValue)
                        ProcessedEvent.Wait(timeout.Value, token.Value);
                    else
                        ProcessedEvent.Wait(timeout.Value);
                else
                if (token.HasValue)
                    ProcessedEvent.Wait(token.Value);
                else
                    ProcessedEvent.Wait();

                return Result;
            });
        }

        /// <summary>
        /// This is the signal shared by the producer and the waiter. It is created in the
        /// constructor and never replaced.
        /// </summary>
        private ManualResetEventSlim ProcessedEvent;

        /// <summary>
        /// The event is set before it is disposed.
        /// </summary>
        ~MailMessage()
        {
            ProcessedEvent.Set();
            ProcessedEvent.Dispose();
        }

    }

    public class MailResult
    {
        /// <summary>
        /// messageId defaults to null and provider defaults to EmailProvider.Manual.
        /// </summary>
        public MailResult(MailResultStatus status, string message, string? messageId = null, EmailProvider provider = EmailProvider.Manual)
        {
            Status = status;
            Message = message;
            MessageId = messageId;
            Provider = provider;
        }

        public MailResultStatus Status { get; set; }
        
        public string Message { get; set; } = string.Empty;

        public string? MessageId { get; set; }

        public EmailProvider Provider { get; set; }
    }

    public class UserInfo
    {
        public string Username { get; set; } = string.Empty;

        public string Email { get; set; } = string.Empty;

        public string RefreshToken { get; set; } = string.Empty;
    }

    /// <summary>
    /// A key and value pair marked Serializable, with both parts set through the constructor.
    /// </summary>
    [Serializable]
    public struct VMSIDRefreshToken
    {
        public VMSIDRefreshToken(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; set; }

        public string Value { get; set; }
    }
}
