/*
 * Defines gift card lookup and sale: GetGiftCard streams the matching cards as an
 * IAsyncEnumerable, while SellGiftCard awaits the sale and reports its outcome as a bool.
 */
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Features.GiftCard.Commands;
using miteRen.Core.Application.Client.Features.GiftCard.Queries;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Features.GiftCard.Services
{
    public interface IGiftCardService
    {
        IAsyncEnumerable<GiftCardDto> GetGiftCard(GetGiftCardQuery query, CancellationToken cancellationToken = default);

        Task<bool> SellGiftCard(SellGiftCardCommand request, CancellationToken cancellationToken = default);
    }

}
