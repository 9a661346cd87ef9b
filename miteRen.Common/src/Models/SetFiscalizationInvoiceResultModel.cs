/*
 * Carries a success flag, an error message that starts empty, and a list of invoice fiscalization
 * updates.
 */
using miteRen.Common.DTOs.Document.Invoice;

namespace miteRen.Common.Models
{
    public class SetFiscalizationInvoiceResultModel
    {
        public bool IsSuccess { get; set; }
        public string ErrorMessage { get; set; } = string.Empty;
        public List<InvoiceUpdateFiscalizationDto> Invoice { get; set; } = [];
    }
}
