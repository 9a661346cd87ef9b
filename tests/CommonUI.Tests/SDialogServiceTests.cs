/*
 * Hosts SDialogProvider in a bUnit context that uses the same SDialogService instance the test
 * calls. Each test opens a message box or key pad through the service and waits until its text
 * appears in the rendered markup. It then drives the dialog with clicks, pointer or key events, or
 * an Enter shortcut, and awaits the service's returned task with a time limit.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using GeneratedLocalization.miteRen.Common.Localization;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces.Actions;
using miteRen.Common.Models.Actions;
using miteRen.Common.Services.Actions;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Components.Dialog;

namespace CommonUI.Tests;

public class SDialogServiceTests
{
    /// <summary>
    /// Hands out the given container only for the Message group and null for every other group and
    /// the global container, so only message-box shortcuts reach it.
    /// </summary>
    private sealed class MessageContainers(IActionContainer message) : IActionContainerProvider
    {
        public IActionContainer GetActionContainer(PosActionGroupId Id) => Id == PosActionGroupId.Message ? message : null!;
        public IActionContainer GetGlobalContainer() => null!;
    }

    /// <summary>
    /// The service is built from the same localizer, container provider and hot-key instances that
    /// are registered in the DI container, so the rendered components and the service share them.
    /// The provider is rendered last, after everything it resolves has been registered.
    /// </summary>
    private static (BunitContext, SDialogService, IRenderedComponent<SDialogProvider>) Host(IActionContainerProvider containers)
    {
        var ctx = new BunitContext();
        // In Loose mode, JS calls made by the components return defaults instead of failing the
        // render.
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        var loc = new KeyCommonLocalizer();
        var hotKeys = Empty.Of<IHotKeyContext>();
        var service = new SDialogService(loc, containers, hotKeys);
        ctx.Services.AddSingleton<CommonLocalizer>(loc);
        ctx.Services.AddSingleton(hotKeys);
        ctx.Services.AddSingleton(containers);
        ctx.Services.AddSingleton<ISDialogService>(service);
        return (ctx, service, ctx.Render<SDialogProvider>());
    }

    [Fact]
    public async Task Enter_confirms_the_open_message_box()
    {
        var container = new MessageActionContainer(new CommonActionRepository());
        var (ctx, service, provider) = Host(new MessageContainers(container));
        using var _ = ctx;

        var answer = service.ShowMessageBox("Title", "Print the receipt?", yesText: "Yes", noText: "No");
        provider.WaitForAssertion(() => Assert.Contains("Print the receipt?", provider.Markup));

        // The shortcut runs on the renderer's dispatcher because it changes component state; the
        // Enter key on the Message container is expected to confirm, so the answer is true.
        await provider.InvokeAsync(() => container.ExecuteByShortcut(new Shortcut { Key = miteRen.Common.Enumerations.Shortcut.Key.Enter }));

        Assert.True(await answer.WaitAsync(TimeSpan.FromSeconds(5)));
    }

    [Fact]
    public async Task Message_box_opens_and_returns_the_pressed_button()
    {
        var (ctx, service, provider) = Host(Empty.Of<IActionContainerProvider>());
        using var _ = ctx;

        var answer = service.ShowMessageBox("Title", "Delete the draft?", yesText: "Yes", noText: "No");

        provider.WaitForAssertion(() => Assert.Contains("Delete the draft?", provider.Markup));
        // Clicking the button whose text is "No" must yield false and also close the box, which
        // the markup check below verifies.
        provider.FindAll("button").First(b => b.TextContent.Trim() == "No").Click();

        Assert.False(await answer.WaitAsync(TimeSpan.FromSeconds(5)));
        provider.WaitForAssertion(() => Assert.DoesNotContain("Delete the draft?", provider.Markup));
    }

    [Fact]
    public async Task Cancel_beside_no_returns_the_cancel_button()
    {
        var (ctx, service, provider) = Host(Empty.Of<IActionContainerProvider>());
        using var _ = ctx;

        var answer = service.ShowMessageBox(o =>
        {
            o.Message = "Save the changes?";
            o.SetupNoButton(b => b.Text = "No");
            o.SetupCancelButton(b => b.Text = "Cancel");
        });
        provider.WaitForAssertion(() => Assert.Contains("Save the changes?", provider.Markup));
        // With both No and Cancel set up, pressing Cancel must report btnCancel rather than the No
        // button's result.
        provider.FindAll("button").First(b => b.TextContent.Trim() == "Cancel").Click();

        Assert.Equal(SDialogButtonId.btnCancel, (await answer.WaitAsync(TimeSpan.FromSeconds(5))).BtnId?.ButtonId);
    }

    [Fact]
    public void Dialog_without_options_or_provider_opens_with_the_defaults()
    {
        using var ctx = Host(Empty.Of<IActionContainerProvider>()).Item1;

        // SDialogInstance is rendered on its own with only Content, so the dialog's defaults must
        // be enough to show the content.
        var dialog = ctx.Render<SDialogInstance>(p => p.Add(d => d.Content, (RenderFragment)(b => b.AddContent(0, "Plain content"))));

        Assert.Contains("Plain content", dialog.Markup);
    }

    [Fact]
    public async Task Key_pad_keeps_the_minus_pressed_before_the_first_digit()
    {
        var (ctx, service, provider) = Host(Empty.Of<IActionContainerProvider>());
        using var _ = ctx;

        var answer = service.ShowKeyPad("Amount", null, numberOfDecimals: 0);
        provider.WaitForAssertion(() => provider.Find("button.btnPlusMinus"));
        // Minus is pressed before any digit, then 5, then the green button confirms; with zero
        // decimals the expected text is "-5".
        provider.Find("button.btnPlusMinus").PointerDown();
        provider.FindAll("button").First(b => b.TextContent.Trim() == "5").PointerDown();
        provider.Find("button.numBtnStyleGreen").PointerDown();

        Assert.Equal("-5", (await answer.WaitAsync(TimeSpan.FromSeconds(5)))?.ValueAsText);
    }

    [Fact]
    public async Task Key_pad_takes_the_decimal_point_from_the_main_keyboard_row()
    {
        var (ctx, service, provider) = Host(Empty.Of<IActionContainerProvider>());
        using var _ = ctx;

        var answer = service.ShowKeyPad("Amount", null, parametersSetup: p => p.Add("KeyboardEnabled", true));
        provider.WaitForAssertion(() => provider.Find("button.numBtnStyleGreen"));
        // "Period" is the main-row key code, and the keys 1, 2, period, 5 and Enter are expected
        // to produce "12,5", with a comma as the decimal separator.
        foreach (var code in new[] { "Digit1", "Digit2", "Period", "Digit5", "Enter" })
            provider.Find("button.numBtnStyleGreen").KeyDown(new Microsoft.AspNetCore.Components.Web.KeyboardEventArgs { Code = code });

        Assert.Equal("12,5", (await answer.WaitAsync(TimeSpan.FromSeconds(5)))?.ValueAsText);
    }
}
