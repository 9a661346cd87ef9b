/*
 * Runs the open developer settings action against bUnit's NavigationManager and checks that the
 * URI it navigates to is "settings", relative to the base.
 */
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.Models.Actions;
using miteRen.Presentation.Client.Model.Actions;

namespace Shared.Tests;

public class OpenDevSettingsActionTests
{
    /// <summary>The open developer settings action goes to the settings page.</summary>
    [Fact]
    public async Task The_action_opens_the_settings_page()
    {
        using var ctx = new BunitContext();
        // bUnit's context supplies a NavigationManager that records navigation without a browser.
        var navigation = ctx.Services.GetRequiredService<NavigationManager>();

        await new OpenDevSettingsAction(new PosAction()).OnExecute(navigation);

        Assert.Equal("settings", navigation.ToBaseRelativePath(navigation.Uri));
    }
}
