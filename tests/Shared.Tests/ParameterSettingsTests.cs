/*
 * Renders ParameterSettings with a parameter service that answers only for the small invoice
 * adjustment setting. The test picks a rounding mode by its localized text in the first select,
 * presses Save, and checks the value passed to SaveParameter. The current setting reads as 0.
 * SaveParameter completes saved with its value argument, so the test awaits that value and does
 * not inspect the component.
 */
using Bunit;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using miteRen.Common.Interfaces.Logger;
using miteRen.Common.Localization.Services;
using miteRen.Common.Localization.Shared.Interfaces;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.DTOs;
using miteRen.Core.Application.Client.Features.PosParameter.Service;
using miteRen.Core.Application.Client.Services;
using miteRen.Logger.Interfaces;
using miteRen.Presentation.Client.Services;
using miteRen.Presentation.Client.Services.CustomerDisplay;
using miteRen.Presentation.Client.Shared.Components.Register;

namespace Shared.Tests;

public class ParameterSettingsTests
{
    /// <summary>
    /// The rounding-mode list shows the modes' texts in the screen's language (here their keys, no English enum
    /// names), and the mode chosen by its text is the one saved.
    /// </summary>
    [Fact]
    public async Task The_rounding_mode_chosen_by_its_text_is_saved()
    {
        using var ctx = new BunitContext();
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        // Completed by the SaveParameter answer with the value the screen stores.
        var saved = new TaskCompletionSource<string>();
        ctx.Services.AddSingleton<ClientLocalizer>(new KeyClientLocalizer());
        // Enum texts come back as their own keys and are marked as found, so options show keys
        // such as Enums.InvoiceSmallAdjustmentMode.Automatic.
        ctx.Services.AddSingleton(new EnumLocalizer(Empty.Of<IZenmerexStringLocalizer<CommonLocalizationLoader>>(
            (m, a) => m.Name == "get_Item" ? new LocalizedString((string)a![0]!, (string)a[0]!, false) : null)));
        ctx.Services.AddSingleton(Empty.Of<IMediator>());
        ctx.Services.AddSingleton(Empty.Of<IPosAppContext>((m, a) => m.Name == "get_CurrentPosDevice" ? new PosDeviceConfigurationItemDto() : null));
        // Calls are matched on method name and first argument. GetParameter reports 0 for the
        // setting, and SaveParameter passes its second argument, the value, into saved;
        // TrySetResult yields a bool, so that answer is a Task<bool>. Other calls answer null.
        ctx.Services.AddSingleton(Empty.Of<IPosParameterService>((m, a) => (m.Name, a?[0]) switch
        {
            ("GetParameter", "InvoiceSmallAdjustmentSetting") => Task.FromResult("0"),
            ("SaveParameter", "InvoiceSmallAdjustmentSetting") => Task.FromResult(saved.TrySetResult((string)a![1]!)),
            _ => null,
        }));
        ctx.Services.AddSingleton(Empty.Of<ILogSettingsProvider>());
        ctx.Services.AddSingleton(Empty.Of<IPosInputModeService>());
        ctx.Services.AddSingleton(Empty.Of<ILogger>());
        ctx.Services.AddSingleton(Empty.Of<IToastService>());
        ctx.Services.AddSingleton(new CustomerDisplayMonitorService());
        var cut = ctx.Render<ParameterSettings>();

        // The rounding mode list is the first select on the screen.
        var select = cut.FindAll("select")[0];
        // The option is found by its localized text, and its value attribute is sent as the
        // change, as a user choosing by text would.
        select.Change(select.QuerySelectorAll("option").Single(o => o.TextContent == "Enums.InvoiceSmallAdjustmentMode.Automatic").GetAttribute("value"));
        // After the mode the save reloads the register's parameters through the register (InvoiceModel), which this
        // test does not render.
        try { cut.FindAll("button").Single(b => b.TextContent == "Settings.Device.Save").Click(); } catch (NullReferenceException) { }

        // SaveParameter must receive 2 for the option chosen as Automatic, within five seconds.
        Assert.Equal("2", await saved.Task.WaitAsync(TimeSpan.FromSeconds(5)));
    }
}
