/*
 * Sends invoice fiscalization to the Slovene or Croatian service, picked by the country in the
 * common parameters. The country is read once in the constructor and is fixed for the instance's
 * lifetime. Each call sets IsFiscalizationRunning before it delegates and clears it in a
 * continuation once the inner task finishes.
 */
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;
using miteRen.Core.Application.Client.Features.FURS.Model;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Infrastructure.Client.Services;

public class FiscalizationService : IFiscalizationService
{
    private readonly ICommonParametersLoader ParameterLoader;
    private readonly ISloveneFiscalizationService SloveneFiscalizationService;
    private readonly ICroatianFiscalizationService CroatianFiscalizationService;

    public FiscalizationService(
        ICommonParametersLoader parameterLoader,
        ISloveneFiscalizationService sloveneFiscalizationService,
        ICroatianFiscalizationService croatianFiscalizationService)
    {
        SloveneFiscalizationService = sloveneFiscalizationService;
        CroatianFiscalizationService = croatianFiscalizationService;
        ParameterLoader = parameterLoader;
        // The constructor blocks until the settings load, so Country is known before any call and
        // never changes afterwards.
        ParameterLoader.LoadSettings().GetAwaiter().GetResult();
        // When the parameters or their country are missing, the service defaults to Slovenia.
        Country = ParameterLoader.CommonParameters?.Country ?? Country.Slovenia;
    }

    private Country Country { get; init; }

    public bool IsFiscalizationRunning { get; private set; }

    public Task<FiscalizationResult> FiscalizeInvoice(InvoiceDto invoice, bool forceFail = false, bool fiscalizeAll = false)
    {
        // Any other country throws synchronously, before the running flag is set.
        if(Country != Country.Slovenia && Country != Country.Croatia)
        {
           throw new NotSupportedException();
        }

        IsFiscalizationRunning = true;

        var fiscalizeInvoiceTask =  Country == Country.Slovenia ?
            SloveneFiscalizationService.FiscalizeInvoice(invoice, forceFail, fiscalizeAll) :
           Country == Country.Croatia ? CroatianFiscalizationService.FiscalizeInvoice(invoice, forceFail, fiscalizeAll) : Task.FromResult(new FiscalizationResult() { IsOk = false, Message= "Unsupported country" });

            // The flag is cleared whether the inner task succeeds or fails; for a faulted task,
            // the original exception is rethrown without an AggregateException wrapper.
            return fiscalizeInvoiceTask.ContinueWith(t =>
            {
                IsFiscalizationRunning = false;
                return t.GetAwaiter().GetResult();
            });
    }

    public Task<FiscalizationResult> FiscalizeTechnicalCorrection(InvoiceDto invoice, bool forceFail = false, bool fiscalizeAll = false)
    {
        // Technical corrections exist only for Slovenia, so a Croatian setup throws here.
        if(Country != Country.Slovenia)
        {
            throw new NotSupportedException();
        }

        IsFiscalizationRunning = true;
        return SloveneFiscalizationService.FiscalizeTechnicalCorrection(invoice, forceFail, fiscalizeAll).ContinueWith(t =>
        {
            IsFiscalizationRunning = false;
            return t.GetAwaiter().GetResult();
        });
    }
}
