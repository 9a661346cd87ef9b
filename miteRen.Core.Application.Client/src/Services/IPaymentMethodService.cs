/*
 * Declares payment method lookups: two streaming queries, one for methods and one for method
 * types, and a single fetch by identifier.
 */
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using System.Collections.Generic;
using System.Threading;

namespace miteRen.Core.Application.Client.Services
{
    public interface IPaymentMethodService
    {
        /// <summary>
        /// Results arrive as an async stream, so callers consume them with await foreach, and the
        /// token can stop enumeration midway.
        /// </summary>
        public IAsyncEnumerable<PaymentMethodDto> GetItems(GetPaymentMethodQuery query, CancellationToken cancellationToken= default);
        public Task<PaymentMethodDto> GetItem(string PaymentMethodId, CancellationToken cancellationToken = default);
        public IAsyncEnumerable<PaymentMethodTypeDto> GetPaymentMethodTypes(GetPaymentMethodTypesQuery query, CancellationToken cancellationToken= default);
    }
}
