/*
 * Fiscalizes one invoice and returns a FiscalizationResult; the forceFail and fiscalizeAll flags
 * default to false.
 */
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Core.Application.Client.Features.FURS.Model;

namespace miteRen.Core.Application.Client.Services;
public interface ICroatianFiscalizationService
{
    Task<FiscalizationResult> FiscalizeInvoice(InvoiceDto invoice, bool forceFail = false, bool fiscalizeAll = false);
}
