/*
 * Carries a success flag, an error message that starts empty, and a list of invoice register
 * updates that starts empty.
 */
using miteRen.Common.DTOs.Document.Invoice;
using System.ComponentModel.DataAnnotations;

namespace miteRen.Common.Models
{
    public class SetRegisterInvoiceResultModel
    {
        public bool IsSuccess { get; set; }
        public string ErrorMessage { get; set; } = string.Empty;
        public List<InvoiceUpdateRegisterDto> Invoice { get; set; } = [];
    }
}
