/*
 * Declares a parameterless query whose Result carries an optional logging level.
 */
using MediatR;
using miteRen.Common.Enumerations;
using miteRen.Common.Models;

namespace miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Queries;

public class GetLoggingLevelQuery : IRequest<Result<LogType?>>
{
   
}
