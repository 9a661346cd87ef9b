/*
 * Saves the chosen culture's name in Preferences under the "Culture" key and reads it back,
 * falling back to the current culture when nothing is stored.
 */
using System.Globalization;
using miteRen.Core.Application.Client.Features.CultureConfiguration.Commands;
using miteRen.Core.Application.Client.Features.CultureConfiguration.Queries;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Presentation.Client.Services;

public class CultureConfigurationService : ICultureConfiguration
{
    public const string CultureConfiguration = "Culture";

    public Task<CultureInfo> GetCultureInfo(GetCultureQuery query, CancellationToken cancellationToken = default)
    {
        string cultureString = Preferences.Default.Get(CultureConfiguration, string.Empty);
        if (string.IsNullOrEmpty(cultureString))
        {
            return Task.FromResult(CultureInfo.CurrentCulture);
        }

        var c = CultureInfo.GetCultureInfoByIetfLanguageTag(cultureString);
        if (c == null)
        {
            return Task.FromResult(CultureInfo.CurrentCulture);
        }

        return Task.FromResult(c);
    }

    public Task<bool> SetCultureInfo(SetCultureInfoCommand command, CancellationToken cancellationToken = default)
    {
        // Stores Name, e.g. "sl-SI"; the invariant culture's name is empty, so after saving it the
        // getter treats the value as unset and returns the current culture.
        Preferences.Default.Set(CultureConfiguration, command.CurrentCulture.Name);
        return Task.FromResult(true);
    }
}
