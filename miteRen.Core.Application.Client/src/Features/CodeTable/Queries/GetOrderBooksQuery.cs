/*
 * Parameterless MediatR query for the list of OrderBookDto, wrapped in a Result.
 */
using MediatR;
using miteRen.Common.DTOs;
using miteRen.Common.Models;

namespace miteRen.Core.Application.Client.Features.CodeTable.Queries;

public class GetOrderBooksQuery : IRequest<Result<List<OrderBookDto>>>
{

}
