/*
 * Resolves a price synchronously from an item code, a customer code and a price list ID.
 */
using miteRen.Common.DTOs;

namespace miteRen.Core.Application.Client.Services;
public interface IItemPriceService
{
    PricelistResultDto GetPrice(string itemCode, string customerCode, string PricelistId);
}
