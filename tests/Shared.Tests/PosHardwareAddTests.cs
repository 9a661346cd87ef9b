/*
 * Two bUnit tests of adding POS hardware. The first opens the add dialog from PosHardwareComponent
 * inside a rendered dialog host. It names the device, picks the Printer type and the Network
 * interface, enters an IP and confirms. The mediator catches the AddPosHardwareCommand and hands
 * its hardware to a TaskCompletionSource for the assertions. The second renders the dialog content
 * alone, holds the printer type query pending until after a type change, and waits for the
 * interface field to appear.
 */
using System.Text.Json;
using Bunit;
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using miteRen.Common.Interfaces;
using miteRen.Common.Interfaces.Actions;
using miteRen.Common.Localization.Services;
using miteRen.Common.Localization.Shared.Interfaces;
using miteRen.Common.Models;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Shared.Components.Dialog;
using miteRen.Core.Application.Client.Features.PosHardware.Commands;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Core.Application.Client.Features.PosHardware.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Application.Client.Services.PosTerminal;
using miteRen.Device.Common.Model;
using miteRen.Presentation.Client.Pages;
using miteRen.Presentation.Client.Services;
using miteRen.Presentation.Client.Services.Dialog;
using miteRen.Presentation.Client.Shared.Components.Print;

namespace Shared.Tests;

public class PosHardwareAddTests
{
    /// <summary>
    /// A network printer added through Add (the setup wizard's way) is stored with printer settings
    /// the print paths can read; choosing the type leaves each type listed once.
    /// </summary>
    [Fact]
    public async Task A_printer_added_through_Add_is_stored_with_printer_settings()
    {
        using var ctx = new BunitContext();
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        var commonLoc = new KeyCommonLocalizer();
        var actions = Empty.Of<IActionContainerProvider>();
        var hotKeys = Empty.Of<IHotKeyContext>();
        // Completed by the mediator when the add command arrives, so the test can await the stored
        // hardware.
        var added = new TaskCompletionSource<PosHardwareDto>();
        ctx.Services.AddSingleton<ClientLocalizer>(new KeyClientLocalizer());
        ctx.Services.AddSingleton<CommonLocalizer>(commonLoc);
        ctx.Services.AddSingleton<ISDialogService>(new SDialogService(commonLoc, actions, hotKeys));
        // The handler switches on the request. The add command completes the source and reports
        // success, the printer type query returns an empty list, and any other request gets null.
        ctx.Services.AddSingleton(Empty.Of<IMediator>((m, a) => a?[0] switch
        {
            AddPosHardwareCommand c => Task.FromResult(Result<bool>.Success(added.TrySetResult(c.HardwareToAdd))),
            GetHardwarePrinterTypeListQuery => Task.FromResult(Result<IEnumerable<PosHardwarePrinterTypeDto>>.Success([])),
            _ => null,
        }));
        ctx.Services.AddSingleton(Empty.Of<ICommonParametersLoader>());
        ctx.Services.AddSingleton(Empty.Of<IPosTerminalService>());
        ctx.Services.AddSingleton(Empty.Of<IPosDisplayService>());
        ctx.Services.AddSingleton(Empty.Of<IPosPrintService>());
        ctx.Services.AddSingleton(Empty.Of<IBluetoothPermissionsService>((m, a) => Task.FromResult(true)));
        ctx.Services.AddSingleton(Empty.Of<IPlatformInfo>());
        ctx.Services.AddSingleton(Empty.Of<IToastService>());
        ctx.Services.AddSingleton(Empty.Of<IDialogProxyService>());
        ctx.Services.AddSingleton(actions);
        ctx.Services.AddSingleton(hotKeys);
        // Returns each key as both name and value, so options read "Enums.PosDeviceType.Printer"
        // and so on.
        ctx.Services.AddSingleton(new EnumLocalizer(Empty.Of<IZenmerexStringLocalizer<CommonLocalizationLoader>>(
            (m, a) => m.Name == "get_Item" ? new LocalizedString((string)a![0]!, (string)a[0]!, false) : null)));
        var provider = ctx.Render<SDialogProvider>();
        var screen = ctx.Render<PosHardwareComponent>();

        // The task is discarded because the dialog is driven through the provider's markup, not
        // awaited.
        _ = screen.InvokeAsync(() => screen.Instance.ShowAddHardwareDialog(new()));
        provider.WaitForAssertion(() => Assert.Contains("Enums.PosDeviceType.Printer", provider.Markup));
        // The first text input in the window is the device's name.
        provider.Find(".k-window input[type=text]").Input("Receipts");
        Choose(provider, 0, "Enums.PosDeviceType.Printer");
        provider.WaitForAssertion(() => Assert.Contains(">Network<", provider.Markup));
        // Exactly one Printer option after the type is chosen means the type list was not
        // duplicated.
        Assert.Single(provider.FindAll(".k-window select")[0].QuerySelectorAll("option"), o => o.TextContent == "Enums.PosDeviceType.Printer");
        Choose(provider, 1, "Network");
        // A second text input, for the network address, appears only once Network is chosen.
        provider.WaitForAssertion(() => Assert.Equal(2, provider.FindAll(".k-window input[type=text]").Count));
        provider.FindAll(".k-window input[type=text]")[1].Input("127.0.0.1");
        provider.FindAll("button").First(b => b.TextContent.Contains("ConfirmF9")).Click();
        var printer = await added.Task.WaitAsync(TimeSpan.FromSeconds(5));

        Assert.Equal("127.0.0.1", printer.IP);
        // The stored settings must equal the serialized default PosHardwarePrinterSettings.
        Assert.Equal(JsonSerializer.Serialize(new PosHardwarePrinterSettings()), printer.Settings);
    }

    /// <summary>
    /// Choosing a device type with a single interface shows that interface's value field once the
    /// printer model list, loaded in the change handler, has arrived.
    /// </summary>
    [Fact]
    public void Choosing_a_device_type_renders_after_the_refresh_completes()
    {
        using var ctx = new BunitContext();
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        // Held pending, so the printer type query started by the change handler finishes only when
        // the test completes it.
        var later = new TaskCompletionSource<Result<IEnumerable<PosHardwarePrinterTypeDto>>>();
        var queries = 0;
        ctx.Services.AddSingleton<ClientLocalizer>(new KeyClientLocalizer());
        // The first printer type query gets an empty list at once; each later one gets the pending
        // task.
        ctx.Services.AddSingleton(Empty.Of<IMediator>((m, a) => a?[0] is GetHardwarePrinterTypeListQuery
            ? queries++ == 0 ? Task.FromResult(Result<IEnumerable<PosHardwarePrinterTypeDto>>.Success([])) : later.Task
            : null));
        ctx.Services.AddSingleton(Empty.Of<ICommonParametersLoader>());
        ctx.Services.AddSingleton(Empty.Of<ISDialogService>());
        ctx.Services.AddSingleton(Empty.Of<IPlatformInfo>());
        ctx.Services.AddSingleton(new EnumLocalizer(Empty.Of<IZenmerexStringLocalizer<CommonLocalizationLoader>>(
            (m, a) => m.Name == "get_Item" ? new LocalizedString((string)a![0]!, (string)a[0]!, false) : null)));
        var cut = ctx.Render<PosHardwareDialogContent>(p => p.Add(c => c.Model, new PosHardwareDto()));

        var select = cut.FindAll("select")[0];
        // Fires the change with the BarcodeReader option's value attribute, which starts the
        // handler's query.
        select.Change(select.QuerySelectorAll("option").First(o => o.TextContent == "Enums.PosDeviceType.BarcodeReader").GetAttribute("value"));
        // Completes the pending query on the renderer's dispatcher, after the change handler is
        // already awaiting it.
        cut.InvokeAsync(() => later.SetResult(Result<IEnumerable<PosHardwarePrinterTypeDto>>.Success([])));

        // The interface value field must render once the awaited query returns; the wait gives it
        // two seconds.
        cut.WaitForAssertion(() => Assert.Contains("deviceInterfaceValue", cut.Markup), TimeSpan.FromSeconds(2));
    }

    /// <summary>
    /// Picks, among the window's selects, the one at the given index and fires a change with the
    /// value of its option whose text matches. The selects are found again for the change because a
    /// render can replace them.
    /// </summary>
    private static void Choose(IRenderedComponent<SDialogProvider> provider, int select, string text)
    {
        var options = provider.FindAll(".k-window select")[select].QuerySelectorAll("option").ToList();
        provider.FindAll(".k-window select")[select].Change(options.First(o => o.TextContent == text).GetAttribute("value"));
    }
}
