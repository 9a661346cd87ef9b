/*
 * Builds the localisation part of the program's service registration and checks that the generated
 * localizers answer through it. The en-US test reads two known texts. The theory walks every key
 * in each loader's en-US JSON and looks it up in sl-SI or hr-HR through IZenmerexStringLocalizer.
 * It collects keys whose text is missing, equals its own key, or has a different set of {n}
 * placeholders.
 */
using System.Globalization;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.Localization.Services;
using miteRen.Common.Localization.Shared.Interfaces;
using miteRen.Common.Localization.Shared.Services;
using miteRen.Core.Application.Client.Services;
using miteRen.Infrastructure.Client.Services;
using miteRen.Presentation.Client.Extensions;

namespace Presentation.Tests;

public class LocalizationRegistrationTests
{
    [Fact]
    public void LocalizersAnswerThroughTheProgramsRegistration()
    {
        using var provider = Provider();
        // The expected texts are the en-US ones, so the test thread's UI culture is set to match.
        CultureInfo.CurrentUICulture = CultureInfo.GetCultureInfo("en-US");

        Assert.Equal("Cancel", provider.GetRequiredService<CommonLocalizer>().GetButtonsbtnCancel());
        Assert.Equal("Quantity", provider.GetRequiredService<ClientLocalizer>().GetInvoicesQuantity());
    }

    [Theory]
    [InlineData("sl-SI")]
    [InlineData("hr-HR")]
    public void EveryEnglishKeyHasATextInTheOfferedLanguage(string culture)
    {
        using var provider = Provider();
        CultureInfo.CurrentUICulture = CultureInfo.GetCultureInfo(culture);

        var faults = Faults<CommonLocalizationLoader>(provider).Concat(Faults<ClientLocalizationLoader>(provider)).ToList();
        // The message gives the count and at most five offending keys with their texts.
        Assert.True(faults.Count == 0, $"{faults.Count} keys without a {culture} text: {string.Join(", ", faults.Take(5))}");
    }

    // The localisation lines of MauiProgram.CreateMauiApp (which set the languages on offer), and the culture manager.
    private static ServiceProvider Provider()
    {
        var services = new ServiceCollection();
        services.AddZenmerexLocalization();
        services.AddDistributedMemoryCache();
        services.AddSingleton<CommonLocalizer>();
        services.AddSingleton<ClientLocalizer>();
        // The proxy answers only GetCultureInfo, always with en-US; every other member returns
        // null.
        services.AddSingleton(Proxy<ICultureConfiguration>.Create((m, _) =>
            m.Name == nameof(ICultureConfiguration.GetCultureInfo) ? Task.FromResult(CultureInfo.GetCultureInfo("en-US")) : null));
        services.AddScoped<ICultureManager, CultureManager>();
        var provider = services.BuildServiceProvider();

        // ICultureManager is resolved once and discarded here, so its construction runs before any
        // localizer is asked for a text.
        provider.GetRequiredService<ICultureManager>();
        return provider;
    }

    // Each key of the loader's en-US file whose text in the current UI culture, through the localizer the
    // program's localizers use, is missing or has other placeholders than the en-US text.
    private static IEnumerable<string> Faults<TLoader>(IServiceProvider provider) where TLoader : BaseLocalizationLoader, new()
    {
        var loader = new TLoader();
        var loc = provider.GetRequiredService<IZenmerexStringLocalizer<TLoader>>();
        // ReadJson gives the whole en-US file, and only the subtree under the loader's BaseKey is
        // walked. Keys are built relative to it, the form the localizer's indexer takes.
        foreach (var (key, english) in Texts(loader.ReadJson("en-US")![loader.BaseKey]!.AsObject(), ""))
        {
            var text = loc[key];
            // A value equal to the key's name counts as missing too, because a text that only
            // echoes its key has no translation.
            if (text.ResourceNotFound || text.Value == text.Name || !Placeholders(text.Value).SequenceEqual(Placeholders(english)))
                yield return $"{text.Name} = {text.Value}";
        }
    }

    /// <summary>
    /// Flattens nested objects into dotted keys, e.g. {"Buttons":{"btnCancel":"Cancel"}} gives
    /// ("Buttons.btnCancel", "Cancel"). Every leaf must be a JSON string, or GetValue throws.
    /// </summary>
    private static IEnumerable<(string Key, string Text)> Texts(JsonObject node, string prefix) =>
        node.SelectMany(p => p.Value is JsonObject group
            ? Texts(group, prefix + p.Key + ".")
            : [(prefix + p.Key, p.Value!.GetValue<string>())]);

    /// <summary>
    /// Sorting makes order in the sentence irrelevant: "{1} of {0}" and "{0} of {1}" give the same
    /// list, while a dropped or doubled placeholder does not.
    /// </summary>
    private static IEnumerable<string> Placeholders(string text) =>
        Regex.Matches(text, @"\{\d+\}").Select(m => m.Value).Order();
}
