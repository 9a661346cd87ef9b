/*
 * Puts FiscalizationService over a Slovene service whose FiscalizeInvoice and
 * FiscalizeTechnicalCorrection both return the same faulted task, and checks that the
 * InvalidOperationException reaches the caller unwrapped with its message and that
 * IsFiscalizationRunning is false afterwards.
 */
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.FURS.Model;
using miteRen.Core.Application.Client.Services;
using miteRen.Infrastructure.Client.Services;

namespace Fiscal.Tests;

/// <summary>The program's FiscalizationService over a country service that fails.</summary>
public class FiscalizationServiceTests
{
    [Fact]
    public async Task FailureOfTheCountryServiceReachesTheCallerAsItself()
    {
        var failure = Task.FromException<FiscalizationResult>(new InvalidOperationException("FURS certifikat ni določen"));
        // Both LoadSettings and the CommonParameters getter report Slovenia, so the service picks
        // the Slovene service whichever of the two it reads.
        var service = new FiscalizationService(
            Fake<ICommonParametersLoader>.With(new()
            {
                ["LoadSettings"] = _ => Task.FromResult(new CommonParamModel { Country = Country.Slovenia }),
                ["get_CommonParameters"] = _ => new CommonParamModel { Country = Country.Slovenia },
            }),
            Fake<ISloveneFiscalizationService>.With(new() { ["FiscalizeInvoice"] = _ => failure, ["FiscalizeTechnicalCorrection"] = _ => failure }),
            null!);

        var sent = await Assert.ThrowsAsync<InvalidOperationException>(() => service.FiscalizeInvoice(new InvoiceDto()));
        Assert.Equal("FURS certifikat ni določen", sent.Message);
        await Assert.ThrowsAsync<InvalidOperationException>(() => service.FiscalizeTechnicalCorrection(new InvoiceDto()));
        Assert.False(service.IsFiscalizationRunning);
    }
}
