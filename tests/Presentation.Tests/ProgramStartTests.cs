using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using miteRen.Presentation.Client;
using miteRen.Presentation.Client.Model.Register;

namespace Presentation.Tests;

[Collection(nameof(ProgramStartTests))]
public class ProgramStartTests
{
    [Fact]
    public async Task TheProgramStartsAndItsWindowHostsTheApp()
    {
        // The host's start: MauiProgram.CreateMauiApp() and the window its App creates.
        var (app, window) = await ProgramHost.Start.CreateWindowAsync(Directory.CreateTempSubdirectory().FullName);

        var view = Assert.Single(window.Page!.GetVisualTreeDescendants().OfType<BlazorWebView>());
        Assert.Equal("wwwroot/index.html", view.HostPage);
        Assert.Equal(typeof(Main), Assert.Single(view.RootComponents).ComponentType);
        // The register's view model, registered for the whole app, comes from the program's registrations
        // (GetRequiredService throws when it is missing or cannot be built).
        using var scope = app.Services.CreateScope();
        scope.ServiceProvider.GetRequiredService<RegisterViewModel>();
    }
}
