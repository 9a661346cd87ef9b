/*
 * Marker interface tying a string localizer to a loader type parameter, adding no members.
 */
using Microsoft.Extensions.Localization;

namespace miteRen.Common.Localization.Shared.Interfaces
{


    [Obsolete("Use strongly typed data")]
    public interface IZenmerexStringLocalizer<out TResourceSource> : IZenmerexStringLocalizer where TResourceSource : ILocalizationLoader
    {
    }

}
