/*
 * Lists all legal person types by resolving the legal person service from a new scope on each call
 * and awaiting its list. The scope, and the service with it, is disposed when the try block ends.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.CodeTable.Queries;
public class GetLegalPersonTypesQueryHandler : IRequestHandler<GetLegalPersonTypesQuery, Result<IEnumerable<LegalPersonTypeDto>>>
{
	public GetLegalPersonTypesQueryHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;
	public IServiceScopeFactory ServiceScopeFactory { get; }

	public async Task<Result<IEnumerable<LegalPersonTypeDto>>> Handle(GetLegalPersonTypesQuery request, CancellationToken cancellationToken)
	{
		try
		{
			using var count = ServiceScopeFactory.CreateScope();
			var service = count.ServiceProvider.GetRequiredService<ILegalPersonService>();
			List<LegalPersonTypeDto> response = await service.GetLegalPersonTypes(request, cancellationToken);
			return await Result<IEnumerable<LegalPersonTypeDto>>.SuccessAsync(response);
		}
		catch (Exception ex)
		{
			// Exceptions, including cancellation, become a failure result that carries only the
			// message.
			return await Result<IEnumerable<LegalPersonTypeDto>>.FailureAsync(ex.Message);
		}
	}
}
