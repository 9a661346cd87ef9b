/*
 * Reads payment methods and payment method types from the POS database and maps each entity to a
 * DTO through AutoMapper. Each call opens its own context from the factory and disposes it when
 * the call returns or the enumeration ends, so no context is shared between calls. Every query
 * runs without change tracking.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Infrastructure.Client.Persistence.App;
using System.Runtime.CompilerServices;

namespace miteRen.Infrastructure.Client.Services
{
    public class PaymentMethodService : IPaymentMethodService
    {
        public PaymentMethodService(IPosDbContextFactory dbFactory, IMapper mapper)
        {
            DbFactory = dbFactory;
            Mapper = mapper;
        }
        public IPosDbContextFactory DbFactory { get; }
        public IMapper Mapper { get; }
        /// <summary>
        /// Streams every payment card row as it arrives, mapping each in turn; the context stays
        /// open until the caller finishes or abandons enumeration.
        /// </summary>
        public async IAsyncEnumerable<PaymentMethodDto> GetItems(GetPaymentMethodQuery query, [EnumeratorCancellation] CancellationToken cancellationToken = default)
        {
            await using var context = await DbFactory.CreateDbContextAsync(cancellationToken);
            await foreach (var item in context.PaymentCards.AsNoTracking().AsAsyncEnumerable().WithCancellation(cancellationToken))
            {
                yield return Mapper.Map<PaymentMethodDto>(item);
            }
        }

        public async Task<PaymentMethodDto> GetItem(string PaymentMethodId, CancellationToken cancellationToken = default)
        {
            await using var context = await DbFactory.CreateDbContextAsync(cancellationToken);
            // Gives null when no card has the given ID.
            return await context.PaymentCards.AsNoTracking().Where(x => x.PaymentCardID == PaymentMethodId).Select(x => Mapper.Map<PaymentMethodDto>(x)).FirstOrDefaultAsync(cancellationToken);
        }

        /// <summary>
        /// Streams every payment method type row, opening and disposing its context like GetItems.
        /// </summary>
        public async IAsyncEnumerable<PaymentMethodTypeDto> GetPaymentMethodTypes(GetPaymentMethodTypesQuery query, [EnumeratorCancellation] CancellationToken cancellationToken = default)
        {
            await using var context = await DbFactory.CreateDbContextAsync(cancellationToken);
            await foreach (var item in context.PaymentMethodType.AsNoTracking().AsAsyncEnumerable().WithCancellation(cancellationToken))
            {
                yield return Mapper.Map<PaymentMethodTypeDto>(item);
            }
        }
    }
}
