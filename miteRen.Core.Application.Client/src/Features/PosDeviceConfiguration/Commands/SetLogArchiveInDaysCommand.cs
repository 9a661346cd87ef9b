/*
 * Command carrying the number of days used for log archiving, which defaults to 30 when not set.
 */
using MediatR;
using miteRen.Common.Models;

namespace miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Commands
{
    public class SetLogArchiveInDaysCommand : IRequest<Result<bool>>
    {
        public int LogArchiveInDays { get; set; } = 30;
    }
}
