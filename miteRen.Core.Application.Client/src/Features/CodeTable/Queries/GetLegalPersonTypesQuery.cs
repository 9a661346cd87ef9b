/*
 * Parameterless request for the full list of legal person types.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models;

namespace miteRen.Core.Application.Client.Features.CodeTable.Queries;

public class GetLegalPersonTypesQuery : IRequest<Result<IEnumerable<LegalPersonTypeDto>>>
{
}
