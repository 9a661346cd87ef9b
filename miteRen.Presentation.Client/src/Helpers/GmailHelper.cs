/*
 * Sends a MimeKit message through the Gmail API as the credential's user. The message is written
 * as raw RFC 822 bytes to memory and uploaded, and a failed upload rethrows the captured
 * exception.
 */
using Google.Apis.Auth.OAuth2;
using Google.Apis.Gmail.v1;
using Google.Apis.Services;
using MimeKit;
using System.Text.Json;

namespace miteRen.Presentation.Client.Helpers;

public static class GmailHelper
{
    public static async Task SendMailAsync(UserCredential credential, MimeMessage message)
    {
        using var service = new GmailService(new BaseClientService.Initializer
        {
            HttpClientInitializer = credential,
        });
        using var ms = new MemoryStream();
        message.WriteTo(ms);
        // Rewind after WriteTo, or the upload would start reading at the end of the stream and
        // send nothing.
        ms.Position = 0;
        var response = await service.Users.Messages.Send(null, credential.UserId, ms, "message/rfc822").UploadAsync();

        if (response.Status == Google.Apis.Upload.UploadStatus.Failed)
            throw response.Exception;
    }
}
