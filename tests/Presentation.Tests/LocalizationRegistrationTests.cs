using System.Globalization;
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Core.Application.Client.Services;
using miteRen.Infrastructure.Client.Services;
using miteRen.Presentation.Client.Extensions;

namespace Presentation.Tests;

public class LocalizationRegistrationTests
{
    [Fact]
    public void LocalizersAnswerThroughTheProgramsRegistration()
    {
        // The localisation lines of MauiProgram.CreateMauiApp (which set the languages on offer), and the culture manager.
        var services = new ServiceCollection();
        services.AddZenmerexLocalization();
        services.AddDistributedMemoryCache();
        services.AddSingleton<CommonLocalizer>();
        services.AddSingleton<ClientLocalizer>();
        services.AddSingleton(Proxy<ICultureConfiguration>.Create((m, _) =>
            m.Name == nameof(ICultureConfiguration.GetCultureInfo) ? Task.FromResult(CultureInfo.GetCultureInfo("en-US")) : null));
        services.AddScoped<ICultureManager, CultureManager>();
        using var provider = services.BuildServiceProvider();

        provider.GetRequiredService<ICultureManager>();
        CultureInfo.CurrentUICulture = CultureInfo.GetCultureInfo("en-US");

        Assert.Equal("Cancel", provider.GetRequiredService<CommonLocalizer>().GetButtonsbtnCancel());
        Assert.Equal("Quantity", provider.GetRequiredService<ClientLocalizer>().GetInvoicesQuantity());
    }
}
