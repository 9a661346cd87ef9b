/*
 * Request for items that carries two optional strings, Id and Group, either of which may be left
 * null.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using MediatR;

namespace miteRen.Core.Application.Client.Features.CodeTable.Queries
{
    public class GetItemsQuery : IRequest<Result<IEnumerable<ItemDto>>>
    {
        public string? Id { get; set; }
        public string? Group { get; set; }
    }
}
