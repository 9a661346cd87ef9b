/*
 * Carries a success flag, an error message that starts empty, and a list of invoice void updates.
 */
using miteRen.Common.DTOs.Document.Invoice;
using System.ComponentModel.DataAnnotations;

namespace miteRen.Common.Models
{
    public class SetVoidInvoiceResultModel
    {
        public bool IsSuccess { get; set; }
        public string ErrorMessage { get; set; } = string.Empty;
        public List<InvoiceUpdateVoidDto> Invoice { get; set; } = [];
    }
}
