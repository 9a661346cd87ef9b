/*
 * Links an item id to an EAN code, with an optional Item navigation; Id starts from
 * GuidHelper.GetUUID().
 */
using miteRen.Common.Interfaces;

namespace miteRen.Core.Domain.Client.Entities;

/// <summary>
/// PLU kode za shemo cen
/// </summary>
public class PLUCode : IEntityWithId<string>
{
    public string Id { get; set; } = Common.Utils.GuidHelper.GetUUID();
    public string ItemId { get;  set; } = string.Empty;
    public string EANCode { get;  set; } = string.Empty;
    public Item? Item { get; set; }
    
}
