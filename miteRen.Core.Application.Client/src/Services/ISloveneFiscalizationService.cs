/*
 * Submits an invoice or a technical correction for fiscalization and returns a
 * FiscalizationResult; both methods accept forceFail and fiscalizeAll flags that default to false.
 */
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Core.Application.Client.Features.FURS.Model;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Services
{
    public interface ISloveneFiscalizationService
    {
        Task<FiscalizationResult> FiscalizeInvoice(InvoiceDto invoice,  bool forceFail = false, bool fiscalizeAll = false);
        Task<FiscalizationResult> FiscalizeTechnicalCorrection(InvoiceDto invoice, bool forceFail = false, bool fiscalizeAll = false);
    }
}
