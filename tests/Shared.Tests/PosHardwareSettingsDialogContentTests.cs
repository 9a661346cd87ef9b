using Bunit;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Core.Application.Client.Services;
using miteRen.Device.Common.Enums;
using miteRen.Presentation.Client.Pages;
using miteRen.Presentation.Client.Services;

namespace Shared.Tests;

public class PosHardwareSettingsDialogContentTests
{
    /// <summary>
    /// A printer's settings dialog labels the cash drawer and print area width editors with their own
    /// texts, not with those of the QR and lines-before-cut editors.
    /// </summary>
    [Fact]
    public void The_printer_settings_label_the_cash_drawer_and_the_print_area_width()
    {
        using var ctx = new BunitContext();
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        ctx.Services.AddSingleton<ClientLocalizer>(new KeyClientLocalizer());
        ctx.Services.AddSingleton(Empty.Of<IMediator>());
        ctx.Services.AddSingleton(Empty.Of<IPosPrintService>());
        ctx.Services.AddSingleton(Empty.Of<IPlatformInfo>());

        var cut = ctx.Render<PosHardwareSettingsDialogContent>(p => p.Add(c => c.Model, new PosHardwareSettingsDto { DeviceType = PosDeviceType.Printer }));

        Assert.Contains("PosHardware.CashDrawerSupport", cut.Markup);
        Assert.Contains("PosHardware.PrintAreaWidthInMM", cut.Markup);
    }
}
