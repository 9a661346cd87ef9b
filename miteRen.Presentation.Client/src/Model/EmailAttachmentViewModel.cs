/*
 * Extends EmailAttachment with the attachment content as a byte array, empty by default.
 */
using miteRen.Common.Models.Email;

namespace miteRen.Presentation.Client.Model;
public class EmailAttachmentViewModel : miteRen.Common.Models.Email.EmailAttachment
{
    public byte[] Bytes { get; set; } = [];
}
