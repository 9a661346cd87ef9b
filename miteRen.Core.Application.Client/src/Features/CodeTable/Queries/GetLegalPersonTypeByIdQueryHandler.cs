/*
 * Fetches one legal person type. Each call opens its own DI scope, resolves the legal person
 * service from it, awaits the lookup for the request, and wraps the DTO in a success result.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.CodeTable.Queries;
public class GetLegalPersonTypeByIdQueryHandler : IRequestHandler<GetLegalPersonTypeByIdQuery, Result<LegalPersonTypeDto>>
{
	public GetLegalPersonTypeByIdQueryHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;
	public IServiceScopeFactory ServiceScopeFactory { get; }

	public async Task<Result<LegalPersonTypeDto>> Handle(GetLegalPersonTypeByIdQuery request, CancellationToken cancellationToken)
	{
		try
		{
			using var count = ServiceScopeFactory.CreateScope();
			var service = count.ServiceProvider.GetRequiredService<ILegalPersonService>();
			LegalPersonTypeDto response = await service.GetLegalPersonTypeById(request, cancellationToken);
			return await Result<LegalPersonTypeDto>.SuccessAsync(response);
		}
		catch (Exception ex)
		{
			// Any exception, cancellation included, is turned into a failure that holds just the
			// message.
			return await Result<LegalPersonTypeDto>.FailureAsync(ex.Message);
		}
	}
}
