/*
 * MediatR request and handler for selling a gift card. The handler opens a fresh DI scope,
 * resolves IGiftCardService from it, passes the whole command to SellGiftCard and wraps the
 * returned bool in a success result. Any exception, including the one GetRequiredService throws
 * for a missing registration, becomes a failure result that carries only the exception message.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Features.GiftCard.Services;
using System.Text.Json;

namespace miteRen.Core.Application.Client.Features.GiftCard.Commands
{
	public class SellGiftCardCommand : AuthorizedRpcBase, IRequest<Result<bool>>
	{
		/// <summary>
		/// Set to null! only to silence the nullable warning, so senders must set it.
		/// </summary>
		public GiftCardSaleDto GiftCard { get; set; } = null!;
	}

	public class SellGiftCardCommandHandler : IRequestHandler<SellGiftCardCommand, Result<bool>>
	{
		public IServiceScopeFactory ServiceScopeFactory { get; }

		public SellGiftCardCommandHandler(IServiceScopeFactory serviceScopeFactory)
		{
			ServiceScopeFactory = serviceScopeFactory;
		}

		public async Task<Result<bool>> Handle(SellGiftCardCommand request, CancellationToken cancellationToken)
		{
			try
			{
				using var scope = ServiceScopeFactory.CreateScope();

				var service = scope.ServiceProvider.GetRequiredService<IGiftCardService>();
				var data = await service.SellGiftCard(request, cancellationToken);

				return await Result<bool>.SuccessAsync(data);
			}
			catch (Exception ex)
			{
				return await Result<bool>.FailureAsync(ex.Message);
			}
		}
	}
}
