/*
 * Item discount entry keyed by item, group, super group and brand group ids. Each new instance
 * gets a fresh Id from GuidHelper.GetUUID.
 */
using miteRen.Common.Utils;

namespace miteRen.Common.DTOs;
public class ItemDiscountDto
{
    public string Id { get; set; } = GuidHelper.GetUUID();

    public string ItemId { get; set; } = string.Empty;

    public string GroupId { get; set; } = string.Empty;

    public string SuperGroupId { get; set; } = string.Empty;

    public string BrandGroupId { get; set; } = string.Empty;
}
