/*
 * Handles GetGiftCardQuery by resolving IGiftCardService in a new DI scope and reading its async
 * stream of gift cards into a list, which is empty if the stream yields nothing. The list is
 * filled completely before the scope is disposed, so the service stays alive while the stream is
 * read. No exception is caught here, so any error reaches the caller.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Features.GiftCard.Services;
using System.Security.Claims;
using System.Text.Json;

namespace miteRen.Core.Application.Client.Features.GiftCard.Queries
{
	public class GetGiftCardQueryHandler : IRequestHandler<GetGiftCardQuery, List<GiftCardDto>>
	{
		public IServiceScopeFactory ServiceScopeFactory { get; }

		public GetGiftCardQueryHandler(IServiceScopeFactory serviceScopeFactory)
		{
			ServiceScopeFactory = serviceScopeFactory;
		}

		public async Task<List<GiftCardDto>> Handle(GetGiftCardQuery request, CancellationToken cancellationToken)
		{
			using var scope = ServiceScopeFactory.CreateScope();
			var service = scope.ServiceProvider.GetRequiredService<IGiftCardService>();

			var result = new List<GiftCardDto>();
			await foreach(var giftCard in service.GetGiftCard(request, cancellationToken))
			{
				result.Add(giftCard);
			}
			return result;
		}
	}

}
