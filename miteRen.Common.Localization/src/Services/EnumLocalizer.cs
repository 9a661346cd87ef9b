using miteRen.Common.Localization.Shared.Interfaces;

namespace miteRen.Common.Localization.Services;

/// <summary>
/// Texts for enum values, read from the common texts under "Enums.&lt;enum type&gt;.&lt;member&gt;".
/// </summary>
public class EnumLocalizer
{
    private readonly IZenmerexStringLocalizer<CommonLocalizationLoader> _loc;

    public EnumLocalizer(IZenmerexStringLocalizer<CommonLocalizationLoader> loc)
    {
        _loc = loc;
    }

    /// <summary>
    /// Each member of <typeparamref name="T"/> that has a text, with that text; null when none has.
    /// </summary>
    public Dictionary<T, string>? GetLocalizedEnum<T>() where T : struct, Enum
    {
        var texts = new Dictionary<T, string>();
        foreach (var value in Enum.GetValues<T>())
        {
            var text = _loc[$"Enums.{typeof(T).Name}.{value}"];
            if (!text.ResourceNotFound)
                texts[value] = text.Value;
        }
        return texts.Count == 0 ? null : texts;
    }
}
