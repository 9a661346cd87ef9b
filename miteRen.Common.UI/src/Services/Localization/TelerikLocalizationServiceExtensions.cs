/*
 * Registers TelerikLocalizer as the only ITelerikStringLocalizer, replacing any registered
 * earlier. It also offers a combined call that adds the Telerik Blazor services first and then
 * applies that replacement.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using miteRen.Common.Localization.Services;
using Telerik.Blazor.Services;

namespace miteRen.Common.UI.Services.Localization;

public static class TelerikLocalizationServiceExtensions
{
    public static IServiceCollection AddTelerikLocalization(
        this IServiceCollection services)
    {
        ArgumentNullException.ThrowIfNull(services);

        services.TryAddSingleton<TelerikCommonLocalizer>();

        // Clearing before adding leaves a single registration even if this runs twice or another
        // localizer was registered first; TryAdd above likewise skips a second
        // TelerikCommonLocalizer.
        services.RemoveAll<ITelerikStringLocalizer>();

        services.AddSingleton<ITelerikStringLocalizer, TelerikLocalizer>();

        return services;
    }

    public static IServiceCollection AddLocalizedTelerikBlazor(
    this IServiceCollection services)
    {
        ArgumentNullException.ThrowIfNull(services);

        services.AddTelerikBlazor();

        services.AddTelerikLocalization();

        return services;
    }
}
