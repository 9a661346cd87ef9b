/*
 * Requests a list of payment methods, carrying a payment method id that is empty by default.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models;

namespace miteRen.Core.Application.Client.Features.CodeTable.Queries;

public class GetPaymentMethodQuery : IRequest<Result<IEnumerable<PaymentMethodDto>>>
{
	public string PaymentMethodId { get; set; } = string.Empty;
}
