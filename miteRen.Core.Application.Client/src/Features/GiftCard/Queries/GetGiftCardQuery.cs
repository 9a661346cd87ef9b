using miteRen.Core.Application.Client.Services;
using miteRen.Common.DTOs;
using miteRen.Common.Models.Grpc;
using System.Collections.Generic;
using Microsoft.Extensions.DependencyInjection;
using MediatR;

namespace miteRen.Core.Application.Client.Features.GiftCard.Queries;

/// <summary>
/// Represents a query to retrieve gift cards by their identifying number.
/// </summary>
/// <remarks>
/// Use this query to fetch gift card details by specifying the card number. 
/// The request returns gift card information as a list of <see cref="GiftCardDto"/> objects.
/// </remarks>
public class GetGiftCardQuery : AuthorizedRpcBase, IRequest<List<GiftCardDto>>
{
    /// <summary>
    /// Gets or sets the card number identifying the gift card to retrieve.
    /// </summary>
    public string CardNumber { get; set; } = string.Empty;
    /// <summary>
    /// Gets or sets the legal person.
    /// </summary>
    public string LegalPerson { get; set; } = string.Empty;
}
