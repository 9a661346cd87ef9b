/*
 * Requests one legal person type by string Id; Id defaults to empty.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models;

namespace miteRen.Core.Application.Client.Features.CodeTable.Queries;

public class GetLegalPersonTypeByIdQuery : IRequest<Result<LegalPersonTypeDto>>
{
	public string Id { get; set; } = string.Empty;
}
