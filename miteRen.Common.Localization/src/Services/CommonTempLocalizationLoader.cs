/*
 * Loads the common translations for the one culture passed to the constructor, and its ReadJson
 * reads that culture's resources.
 */
using System.Text.Json.Nodes;

namespace miteRen.Common.Localization.Services;
public class CommonTempLocalizationLoader(string cultureId) : CommonLocalizationLoader
{
    private readonly string _CultureId = cultureId;

    public override string? CultureId => _CultureId;

    public override JsonNode? ReadJson()
    {
        return ReadJson(CultureId ?? "");
    }
}
