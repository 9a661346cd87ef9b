using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Maui;
using Microsoft.Maui.Dispatching;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Interfaces;
using miteRen.Common.Models;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Services.CustomerDisplay;
using MauiApplication = Microsoft.Maui.Controls.Application;

namespace Presentation.Tests;

/// <summary>The customer display window, served by the host, shows the current invoice's lines.</summary>
[Collection(nameof(ProgramStartTests))]
public class CustomerDisplayWindowTests
{
    [Fact]
    public async Task TheOpenedCustomerDisplayIsServedAndShowsTheCurrentInvoicesLines()
    {
        // The README's preference: the customer display on the main monitor, set before the program starts.
        var data = Directory.CreateTempSubdirectory().FullName;
        File.WriteAllText(Path.Combine(data, "preferences.json"), """{"":{"CustomerDisplayMonitorId":"0","CustomerDisplayMonitorName":"1920×1080"}}""");
        var (app, window) = await ProgramHost.Start.CreateWindowAsync(data);
        // The program logs every first-chance exception to its log database; the tries below are not its own.
        app.Services.GetRequiredService<miteRen.Logger.Interfaces.ILogger>().UnsubscribeHandlers();
        var port = FreePort();
        // As the host does once the window is shown: its Created starts the coordinator, which opens the display.
        await window.Dispatcher.DispatchAsync(() =>
        {
            MauiApplication.Current!.Handler = new ProgramHost.WindowHandler(app.Services, port);
            ((IWindow)window).Created();
        });
        using var http = new HttpClient();
        // The page's channel to the window (the files come from the app's static web assets, which only the
        // host's own start finds).
        Assert.Contains("window.external", await Until(() => http.GetStringAsync($"http://127.0.0.1:{port}/_host/bridge.js")));

        // The register's invoice model with two lines, joined to the display as RegisterViewModel does.
        // Parameters are given here: the program's loader reads them from its database.
        var parameters = Proxy<ICommonParametersLoader>.Create((m, _) => m.Name == "get_CommonParameters" ? new CommonParamModel() : null);
        using var scope = app.Services.CreateScope();
        var services = new WithParameters(scope.ServiceProvider, parameters);
        var invoice = ActivatorUtilities.CreateInstance<RegisterInvoiceViewModel>(services);
        invoice.Document = new RegisterInvoice { Items = [new() { Name = "Espresso", Quantity = 2, BaseValue = 3m }, new() { Name = "Croissant", Quantity = 1, BaseValue = 2.5m }] };
        app.Services.GetRequiredService<CustomerDisplayReceiptService>().Attach(invoice);

        // The served window's root component, rendered with the program's services.
        var view = Assert.Single(MauiApplication.Current!.Windows[1].Page!.GetVisualTreeDescendants().OfType<BlazorWebView>());
        await using var renderer = new HtmlRenderer(services, NullLoggerFactory.Instance);
        var html = await renderer.Dispatcher.InvokeAsync(async () =>
            (await renderer.RenderComponentAsync(view.RootComponents[0].ComponentType!, ParameterView.Empty)).ToHtmlString());
        Assert.Contains("Espresso", html);
        Assert.Contains("Croissant", html);

        await window.Dispatcher.DispatchAsync(app.Services.GetRequiredService<CustomerDisplayCoordinator>().Stop);
        await Until(async () => await Assert.ThrowsAsync<HttpRequestException>(() => http.GetStringAsync($"http://127.0.0.1:{port}/_host/bridge.js")));
        Assert.Single(MauiApplication.Current.Windows);
    }

    private static int FreePort()
    {
        using var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        return ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
    }

    /// <summary>The host opens and closes the page in the background: tries for up to ten seconds.</summary>
    private static async Task<T> Until<T>(Func<Task<T>> attempt)
    {
        for (var i = 0; ; i++)
        {
            try { return await attempt(); }
            catch (Exception) when (i < 100) { await Task.Delay(100); }
        }
    }

    private sealed class WithParameters(IServiceProvider inner, ICommonParametersLoader parameters) : IServiceProvider
    {
        public object? GetService(Type type) => type == typeof(ICommonParametersLoader) ? parameters : inner.GetService(type);
    }
}
