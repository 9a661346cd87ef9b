/*
 * Answers an item query by resolving the item service from a fresh DI scope, passing the request
 * and token through, and wrapping the list in a success result. Any exception becomes a failure
 * result that carries only its message.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.CodeTable.Services;

namespace miteRen.Core.Application.Client.Features.CodeTable.Queries;
public class GetItemsQueryHandler : IRequestHandler<GetItemsQuery, Result<IEnumerable<ItemDto>>>
{
	public GetItemsQueryHandler(IServiceScopeFactory serviceScopeFactory)
	{
		ServiceScopeFactory = serviceScopeFactory;
	}

	public IServiceScopeFactory ServiceScopeFactory { get; }

	public async Task<Result<IEnumerable<ItemDto>>> Handle(GetItemsQuery request, CancellationToken cancellationToken)
	{
		try
		{
			using var count = ServiceScopeFactory.CreateScope();
			var itemService = count.ServiceProvider.GetRequiredService<IItemService>();
			// ToList runs the enumeration before the scope and its service are disposed.
			var items = itemService.GetItems(request, cancellationToken).ToList();
			return await Result<IEnumerable<ItemDto>>.SuccessAsync(items);
		}
		catch (Exception ex)
		{
			return await Result<IEnumerable<ItemDto>>.FailureAsync(ex.Message);
		}
	}
}
