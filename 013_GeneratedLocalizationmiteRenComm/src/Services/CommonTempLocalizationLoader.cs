using System.Text.Json.Nodes;

namespace miteRen.Common.Localization.Services;

/// <summary>
/// The common resources in a culture chosen by the caller rather than the thread's UI culture.
/// </summary>
public class CommonTempLocalizationLoader(string cultureId) : CommonLocalizationLoader
{
    private readonly string _CultureId = cultureId;

    public override string CultureId => _CultureId;

    public override JsonNode? ReadJson()
    {
        return ReadJson(CultureId ?? "");
    }
}
