/*
 * Reads the configured CultureInfo through a query and sets a new one through a command, which
 * returns a bool flag.
 */
using System.Globalization;
using miteRen.Core.Application.Client.Features.CultureConfiguration.Commands;
using miteRen.Core.Application.Client.Features.CultureConfiguration.Queries;

namespace miteRen.Core.Application.Client.Services;
public interface ICultureConfiguration
{
    Task<CultureInfo> GetCultureInfo(GetCultureQuery query, CancellationToken cancellationToken = default);
    Task<bool> SetCultureInfo(SetCultureInfoCommand command, CancellationToken cancellationToken = default);
}
