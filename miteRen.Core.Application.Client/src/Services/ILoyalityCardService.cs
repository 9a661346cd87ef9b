/*
 * Declares a single asynchronous lookup that turns a GetLoyalityCardQuery into a LoyalityCardDto,
 * with cancellation optional through a defaulted token.
 */
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Features.LoyalityCards.Queries;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Services
{
    public interface ILoyalityCardService
    {
        Task<LoyalityCardDto> GetLoyalityCard(GetLoyalityCardQuery request, CancellationToken cancellationToken= default);
    }
}
