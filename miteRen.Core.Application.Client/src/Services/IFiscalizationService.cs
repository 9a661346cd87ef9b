/*
 * Fiscalizes an invoice, or a technical correction of one, and returns a FiscalizationResult for
 * each; the forceFail and fiscalizeAll flags default to false.
 */
using miteRen.Core.Application.Client.Features.FURS.Model;
using miteRen.Common.DTOs.Document.Invoice;

namespace miteRen.Core.Application.Client.Services;
public interface IFiscalizationService
{
    Task<FiscalizationResult> FiscalizeInvoice(InvoiceDto invoice, bool forceFail = false, bool fiscalizeAll = false);

    Task<FiscalizationResult> FiscalizeTechnicalCorrection(InvoiceDto invoice, bool forceFail = false, bool fiscalizeAll = false);
}
