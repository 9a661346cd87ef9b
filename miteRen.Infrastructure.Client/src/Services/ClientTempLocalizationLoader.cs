/*
 * Fixes the culture at construction, so the parameterless ReadJson reads JSON for that culture,
 * passing an empty string if CultureId is null.
 */
using System.Text.Json.Nodes;

namespace miteRen.Infrastructure.Client.Services;
public class ClientTempLocalizationLoader(string cultureId) : ClientLocalizationLoader
{
    private readonly string _CultureId = cultureId;

    public override string? CultureId => _CultureId;

    public override JsonNode? ReadJson()
    {
        return ReadJson(CultureId ?? "");
    }
}
