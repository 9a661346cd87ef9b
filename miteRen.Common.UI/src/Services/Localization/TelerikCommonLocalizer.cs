using GeneratedLocalization.miteRen.Common.Localization;

namespace miteRen.Common.UI.Services.Localization;

/// <summary>
/// Reads the grid library's text keys from the common translations.
/// </summary>
public class TelerikCommonLocalizer
{
    private readonly CommonLocalizer _localizer;

    public TelerikCommonLocalizer(CommonLocalizer localizer)
    {
        _localizer = localizer;
    }

    public string Get(string key) => _localizer.Get(key);
}
