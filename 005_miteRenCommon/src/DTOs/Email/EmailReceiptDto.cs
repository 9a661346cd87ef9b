namespace miteRen.Common.DTOs.Email;

/// <summary>
/// A receipt to be sent by e-mail with its PDF (IEmailService.EmailReceiptAsync); no caller sets
/// any of its data yet.
/// </summary>
public class EmailReceiptDto
{
}
