using miteRen.Common.Localization.Shared.Services;

namespace miteRen.Common.Localization.Services;

/// <summary>
/// Loads the common translation resources, all under the "Common" base key.
/// </summary>
public class CommonLocalizationLoader : BaseLocalizationLoader
{
    public override string BaseKey => "Common";

    public override string GetResourceNamePrefix()
    {
        return $"miteRen.Common.Localization.Localization.Common";
    }
}
