/*
 * Supplies the client settings for the shared localization loader: the base key "Client" and the
 * resource name prefix for client translations.
 */
using System.Text.Json.Nodes;
using miteRen.Common.Localization.Shared.Services;

namespace miteRen.Infrastructure.Client.Services;
public class ClientLocalizationLoader : BaseLocalizationLoader
{
    public override string BaseKey => "Client";

    public override string GetResourceNamePrefix()
    {
        return $"miteRen.Infrastructure.Client.Localization.Client";
    }
}
