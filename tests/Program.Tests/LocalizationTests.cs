/*
 * Checks how the JSON string localizer finds texts: by key for the current UI culture, through the
 * generated CommonLocalizer and EnumLocalizer wrappers, and for missing keys, defaults, culture
 * switches and fixed cultures. Every localizer here is built on one static factory, which caches
 * in memory, so all tests share it. The constructor sets the offered languages and en-US as the UI
 * culture before each test.
 */
using System.Globalization;
using System.Text.Json.Nodes;
using GeneratedLocalization.miteRen.Common.Localization;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;
using miteRen.Common.Localization.Services;
using miteRen.Common.Localization.Shared.Interfaces;
using miteRen.Common.Localization.Shared.Services;

namespace Program.Tests;

public class LocalizationTests
{
    /// <summary>
    /// Static, so every test and every localizer built in this class use the same factory and its
    /// in-memory distributed cache.
    /// </summary>
    private static readonly JsonStringLocalizerFactory Factory =
        new(new MemoryDistributedCache(Options.Create(new MemoryDistributedCacheOptions())));

    public LocalizationTests()
    {
        // The offered languages, as the localisation registration sets them at start; no de-DE file ships.
        CultureRepository.Languages = [CultureInfo.GetCultureInfo("en-US"), CultureInfo.GetCultureInfo("de-DE")];
        // xUnit builds a new instance for each test, so every test starts in en-US even when an
        // earlier one switched the thread's culture.
        Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("en-US");
    }

    [Fact]
    public void CommonLocalizer_FindsATextForEveryKey()
    {
        var loc = new CommonLocalizer(new JsonStringLocalizer<CommonLocalizationLoader>(Factory));

        Assert.Equal("Cancel", loc.GetButtonsbtnCancel());
        // Reflection calls each public one-parameter Get method except Get itself, passing the
        // array {1, 2, 3} as that single argument. A result still starting with "Common." is an
        // unresolved key, because a missing key comes back prefixed with "Common.", as the
        // missing-key test shows.
        var missing = typeof(CommonLocalizer).GetMethods()
            .Where(m => m.Name.StartsWith("Get") && m.Name != "Get" && m.GetParameters().Length == 1)
            .Select(m => (string)m.Invoke(loc, [new object[] { 1, 2, 3 }])!)
            .Where(text => text.StartsWith("Common."));
        Assert.Empty(missing);
    }

    [Fact]
    public void EnumLocalizer_GivesATextForEachMember()
    {
        var texts = new EnumLocalizer(new JsonStringLocalizer<CommonLocalizationLoader>(Factory))
            .GetLocalizedEnum<miteRen.Common.Enumerations.VoidConnectionType>();

        Assert.Equal("Sales book", texts![miteRen.Common.Enumerations.VoidConnectionType.SalesBook]);
        // The count must equal the number of enum values, so each member gets its own entry.
        Assert.Equal(Enum.GetValues<miteRen.Common.Enumerations.VoidConnectionType>().Length, texts.Count);
    }

    [Fact]
    public void MissingKey_GivesTheKeyOrTheDefault()
    {
        var loc = new JsonStringLocalizer<CommonLocalizationLoader>(Factory);

        var missing = loc["Buttons.NoSuchButton"];
        Assert.True(missing.ResourceNotFound);
        Assert.Equal("Common.Buttons.NoSuchButton", missing.Value);
        Assert.True(loc["Buttons"].ResourceNotFound); // a group of texts is not a text
        // With a default format and an argument, a missing key gives the formatted default: "Pay
        // {0}" with 5 gives "Pay 5".
        Assert.Equal("Pay 5", loc["Buttons.NoSuchButton", "Pay {0}", 5].Value);
    }

    [Fact]
    public void SwitchingCulture_ReadsThatCulturesFile()
    {
        var loc = new JsonStringLocalizer<CommonLocalizationLoader>(Factory);
        Assert.Equal("Cancel", loc["Buttons.btnCancel"].Value);

        Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("de-DE");
        // de-DE is offered but has no file, so lookups report not found rather than falling back
        // to English.
        Assert.True(loc["Buttons.btnCancel"].ResourceNotFound);

        // A culture that is not offered falls back to en-US, on the thread too.
        Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("fr-FR");
        Assert.Equal("Cancel", loc["Buttons.btnCancel"].Value);
        // The fallback also resets the thread's UI culture to en-US.
        Assert.Equal("en-US", Thread.CurrentThread.CurrentUICulture.Name);

        // A fixed culture, as reports ask for one, whatever the thread's.
        Assert.True(new JsonStringLocalizer<CommonTempLocalizationLoader>(Factory, "de-DE")["Buttons.btnCancel"].ResourceNotFound);
    }

    /// <summary>
    /// Serves the same parsed JSON for any culture, with an empty base key so listed names carry no
    /// prefix.
    /// </summary>
    private sealed class Phrases(string json) : ILocalizationLoader
    {
        public string BaseKey => "";
        public string CultureId => "en-US";
        public JsonNode? ReadJson() => JsonNode.Parse(json);
        public JsonNode? ReadJson(string cultureId) => ReadJson();
    }

    [Fact]
    public void GetAllStrings_ListsEachPhraseAsItsText()
    {
        var loc = new JsonStringLocalizer(new MemoryDistributedCache(Options.Create(new MemoryDistributedCacheOptions())),
            new Phrases("""{ "Sale": { "Title": "Say \"hi\"", "Days": ["Mon", "Tue"] } }"""));

        // Only string leaves are listed, named by their dotted path: the "Days" array gives
        // nothing, and the escaped quotes come back unescaped in the value.
        Assert.Equal(["Sale.Title=Say \"hi\""], loc.GetAllStrings(false).Select(s => $"{s.Name}={s.Value}"));
    }
}
