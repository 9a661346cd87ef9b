/*
 * Adapts TelerikCommonLocalizer to Telerik's ITelerikStringLocalizer, answering each indexer
 * lookup by passing the key straight to its Get method.
 */
using miteRen.Common.Localization.Services;
using Telerik.Blazor.Services;

namespace miteRen.Common.UI.Services.Localization;

public sealed class TelerikLocalizer : ITelerikStringLocalizer
{
    private readonly TelerikCommonLocalizer _localizer;

    public TelerikLocalizer(TelerikCommonLocalizer localizer)
    {
        _localizer = localizer;
    }

    public string this[string name] => _localizer.Get(name);
}
