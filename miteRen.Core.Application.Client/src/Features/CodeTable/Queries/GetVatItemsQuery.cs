/*
 * Parameterless MediatR request answered by a Result wrapping a sequence of VatItemDto.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using MediatR;

namespace miteRen.Core.Application.Client.Features.CodeTable.Queries
{
    public class GetVatItemsQuery : IRequest<Result<IEnumerable<VatItemDto>>>
    {
    }
}
