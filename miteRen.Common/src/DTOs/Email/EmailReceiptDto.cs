namespace miteRen.Common.DTOs.Email;

/// <summary>
/// A receipt to be e-mailed; IEmailService.EmailReceiptAsync takes it with the PDF to attach.
/// No caller sets any member yet.
/// </summary>
public class EmailReceiptDto
{
}
