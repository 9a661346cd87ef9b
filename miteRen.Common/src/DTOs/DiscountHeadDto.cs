

/*
 * Gathers four discount lists into one container. Each list starts empty rather than null.
 */
namespace miteRen.Common.DTOs;

public class DiscountHeadDto
{
    public List<DiscountDto> Discounts { get; set; } = [];

    public List<ItemDiscountDto> ItemDiscount { get; set; } = [];

    public List<DiscountGroupDto> DiscountGroups { get; set; } = [];

    public List<Discount2Dto> Discounts2 { get; set; } = [];

}
