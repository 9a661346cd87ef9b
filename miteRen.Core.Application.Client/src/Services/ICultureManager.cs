/*
 * Switches the active culture asynchronously and exposes the current culture as a read-only
 * property.
 */
using System.Globalization;

namespace miteRen.Core.Application.Client.Services
{
    public interface ICultureManager
    {
        Task<bool> SwitchCultureInfoTo(CultureInfo cultureInfo);

        CultureInfo CurrentCulture { get; }

    }
}
