/*
 * Parameterless MediatR request whose reply is a Result wrapping a sequence of PriceListBaseDto.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using MediatR;

namespace miteRen.Core.Application.Client.Features.CodeTable.Queries
{
    public class GePricelistWithoutItemsQuery : IRequest<Result<IEnumerable<PriceListBaseDto>>>
    {
    }
}
