/*
 * MediatR command carrying a single ItemDto to insert, answered with a plain Result.
 */
using MediatR;
using miteRen.Common.DTOs;
using miteRen.Common.Models;

namespace miteRen.Core.Application.Client.Features.CodeTable.Commands
{
    public class InsertItemCommand : IRequest<Result>
    {
        public ItemDto Item { get; set; }
    }
}
