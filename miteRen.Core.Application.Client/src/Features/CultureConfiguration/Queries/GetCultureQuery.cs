/*
 * Parameterless MediatR query answered with a Result carrying a string.
 */
using miteRen.Core.Application.Client.Services;
using miteRen.Common.Models;
using MediatR;

namespace miteRen.Core.Application.Client.Features.CultureConfiguration.Queries;

public class GetCultureQuery : IRequest<Result<string>>
{
    
}
