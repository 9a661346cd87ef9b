/*
 * Renders the certificate selection container as child content of AppContextProvider, with every
 * service registered through Empty.Of, then clicks Select and checks that nothing was saved. Every
 * mediator request is recorded in sent. The test then shows that no AddCertificateConfigCommand
 * went out and that the markup does not show Certificate.NotSelected.
 */
using Bunit;
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.Interfaces;
using miteRen.Common.Models;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Commands;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.DTOs;
using miteRen.Core.Application.Client.Services;
using miteRen.Device.Common.Interfaces;
using miteRen.Presentation.Client.Shared.Components;
using miteRen.Presentation.Client.Shared.Components.Startup;

namespace Shared.Tests;

public class CertificateSelectionContainerTests
{
    /// <summary>
    /// Select certificate closed with Cancel or × (the dialog answers null) saves nothing: the stored certificate stays.
    /// </summary>
    [Fact]
    public void Cancelling_the_certificate_dialog_keeps_the_stored_certificate()
    {
        using var ctx = new BunitContext();
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        var sent = new List<object>();
        ctx.Services.AddSingleton<ClientLocalizer>(new KeyClientLocalizer());
        ctx.Services.AddSingleton<CommonLocalizer>(new KeyCommonLocalizer());
        // Every request sent through the mediator is recorded in sent. Only
        // AddCertificateConfigCommand gets a successful answer, so a save issued by the component
        // would succeed and then be caught by the first assertion.
        ctx.Services.AddSingleton(Empty.Of<IMediator>((m, a) =>
        {
            sent.Add(a![0]!);
            return a[0] is AddCertificateConfigCommand ? Task.FromResult(Result<bool>.Success(true)) : null;
        }));
        // Properties are matched by their getter name, so the current device is read through
        // get_CurrentPosDevice and returns an empty configuration; every other member answers
        // null.
        ctx.Services.AddSingleton(Empty.Of<IPosAppContext>((m, a) => m.Name == "get_CurrentPosDevice" ? new PosDeviceConfigurationItemDto() : null));
        ctx.Services.AddSingleton(Empty.Of<ICultureManager>());
        ctx.Services.AddSingleton(Empty.Of<ICertificateSelectionService>());
        ctx.Services.AddSingleton(Empty.Of<ICertificateProvider>());
        ctx.Services.AddSingleton(Empty.Of<ICertificateCacheService>());
        ctx.Services.AddSingleton(Empty.Of<IFURSService>());
        // ISDialogService has no answer lambda, and the test relies on its Select dialog coming
        // back as the null, cancelled answer the summary describes.
        ctx.Services.AddSingleton(Empty.Of<ISDialogService>());
        ctx.Services.AddSingleton(Empty.Of<ICommonParametersLoader>());
        var cut = ctx.Render<AppContextProvider>(p => p.AddChildContent<CertificateSelectionContainer>());

        // Texts render as their localization keys, so the button is found by Certificate.Select;
        // Single throws unless exactly one button has that text.
        cut.FindAll("button").Single(b => b.TextContent == "Certificate.Select").Click();

        Assert.DoesNotContain(sent, c => c is AddCertificateConfigCommand);
        Assert.DoesNotContain("Certificate.NotSelected", cut.Markup);
    }
}
