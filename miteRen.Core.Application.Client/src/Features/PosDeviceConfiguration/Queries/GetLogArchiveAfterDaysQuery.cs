/*
 * Parameterless query for the configured log archiving day count.
 */
using MediatR;
using miteRen.Common.Models;

namespace miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Queries
{
    public class GetLogArchiveAfterDaysQuery : IRequest<Result<int>>
    {
    }
}
