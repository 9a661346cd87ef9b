/*
 * MediatR command carrying a CultureInfo and answered with a plain Result.
 */
using miteRen.Core.Application.Client.Services;
using miteRen.Common.Models;
using System.Globalization;
using MediatR;

namespace miteRen.Core.Application.Client.Features.CultureConfiguration.Commands;

public class SetCultureInfoCommand : IRequest<Result>
{
    /// <summary>
    /// Captured when the command is constructed, from the creating thread's current culture.
    /// </summary>
    public CultureInfo CurrentCulture { get; set; } = CultureInfo.CurrentCulture;
}
