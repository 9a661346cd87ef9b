/*
 * MediatR request that carries one FURS log record and answers with a Result of bool.
 */
using MediatR;
using miteRen.Common.DTOs;
using miteRen.Common.Models;

namespace miteRen.Core.Application.Client.Features.FURS.Commands
{
    public class AddFURSLogCommand : IRequest<Result<bool>>
    {
        public FURSLogDto FURSLog { get; set; }
    }
}
