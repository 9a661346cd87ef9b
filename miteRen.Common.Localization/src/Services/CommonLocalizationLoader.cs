using miteRen.Common.Localization.Shared.Services;

namespace miteRen.Common.Localization.Services;
/// <summary>
/// Loads translation resources shared by all modules, all under the "Common" base key.
/// </summary>
public class CommonLocalizationLoader : BaseLocalizationLoader
{
    public override string BaseKey => "Common";

    public override string GetResourceNamePrefix()
    {
        return $"miteRen.Common.Localization.Localization.Common";
    }
}
