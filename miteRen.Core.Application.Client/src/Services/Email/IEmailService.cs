/*
 * Emails a receipt with the PDF at pdfFilePath, reporting success through a Result.
 */
using miteRen.Common.DTOs.Email;
using miteRen.Common.Models;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Services.Email;

public partial interface IEmailService
{
    Task<Result<bool>> EmailReceiptAsync(EmailReceiptDto receipt, string pdfFilePath);

}
