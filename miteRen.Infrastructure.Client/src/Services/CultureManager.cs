/*
 * Holds the application's culture, loading it from the culture configuration when constructed and
 * letting callers switch it later. Both paths clone the chosen culture, replace its number and
 * date formats with the "sl-SI" ones, and install the clone as the default culture and UI culture
 * for threads. Switching also persists the adjusted clone through the configuration before it
 * becomes the current culture.
 */
using miteRen.Core.Application.Client.Features.CultureConfiguration.Commands;
using miteRen.Core.Application.Client.Features.CultureConfiguration.Queries;
using miteRen.Core.Application.Client.Services;
using System.Globalization;
using System.Threading;

namespace miteRen.Infrastructure.Client.Services
{
    public class CultureManager : ICultureManager
    {
        public ICultureConfiguration CultureConfiguration;
        private CultureInfo CurrentCulture = CultureInfo.CurrentCulture;
        CultureInfo ICultureManager.CurrentCulture { get => CurrentCulture;  }

        public CultureManager(ICultureConfiguration cultureConfiguration)
        {
            CultureConfiguration = cultureConfiguration;
            // Constructors cannot await, so the stored culture is fetched by blocking on the task.
            CurrentCulture = CultureConfiguration.GetCultureInfo(new GetCultureQuery(), CancellationToken.None).GetAwaiter().GetResult();
            // The clone is writable, so assigning NumberFormat and DateTimeFormat works even when
            // the fetched culture is read-only, and the fetched instance itself is left unchanged.
            CultureInfo dest = (CultureInfo)CurrentCulture.Clone();
            ChangeToSloNumberAndDateFromat(dest);
            CultureInfo.DefaultThreadCurrentCulture = dest;
            CultureInfo.DefaultThreadCurrentUICulture = dest;
            CurrentCulture = dest;
        }

        public async Task<bool> SwitchCultureInfoTo(CultureInfo cultureInfo)
        {
            CurrentCulture = cultureInfo;
            CultureInfo dest = (CultureInfo)CurrentCulture.Clone();
            ChangeToSloNumberAndDateFromat(dest);
            CultureInfo.DefaultThreadCurrentCulture = dest;
            CultureInfo.DefaultThreadCurrentUICulture = dest;
            await CultureConfiguration.SetCultureInfo(new SetCultureInfoCommand() { CurrentCulture = dest }, CancellationToken.None);
            CurrentCulture = dest;
            // Always true; a failure in SetCultureInfo surfaces as an exception instead.
            return true;
        }

        private void ChangeToSloNumberAndDateFromat(CultureInfo dest)
        {
            // Only the formats are copied, so the language and other culture data of dest stay as
            // they were.
            CultureInfo source = new CultureInfo("sl-SI");
            dest.NumberFormat = source.NumberFormat;
            dest.DateTimeFormat = source.DateTimeFormat;
        }
    }
}
