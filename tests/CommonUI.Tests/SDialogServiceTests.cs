using System.Reflection;
using Bunit;
using GeneratedLocalization.miteRen.Common.Localization;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.Interfaces.Actions;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Shared.Components.Dialog;

namespace CommonUI.Tests;

public class SDialogServiceTests
{
    private sealed class KeyLocalizer() : CommonLocalizer(null!)
    {
        public override string Get(string key, params object[] arguments) => key;
    }

    /// <summary>Does nothing and returns defaults: no hotkey containers in these tests.</summary>
    public class Inert : DispatchProxy
    {
        protected override object? Invoke(MethodInfo? method, object?[]? args)
            => method!.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
    }

    [Fact]
    public async Task Message_box_opens_and_returns_the_pressed_button()
    {
        using var ctx = new BunitContext();
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        var loc = new KeyLocalizer();
        var hotKeys = DispatchProxy.Create<IHotKeyContext, Inert>();
        var containers = DispatchProxy.Create<IActionContainerProvider, Inert>();
        var service = new SDialogService(loc, containers, hotKeys);
        ctx.Services.AddSingleton<CommonLocalizer>(loc);
        ctx.Services.AddSingleton(hotKeys);
        ctx.Services.AddSingleton(containers);
        ctx.Services.AddSingleton<ISDialogService>(service);
        var provider = ctx.Render<SDialogProvider>();

        var answer = service.ShowMessageBox("Title", "Delete the draft?", yesText: "Yes", noText: "No");

        provider.WaitForAssertion(() => Assert.Contains("Delete the draft?", provider.Markup));
        provider.FindAll("button").First(b => b.TextContent.Trim() == "No").Click();

        Assert.False(await answer.WaitAsync(TimeSpan.FromSeconds(5)));
        provider.WaitForAssertion(() => Assert.DoesNotContain("Delete the draft?", provider.Markup));
    }
}
