/*
 * Maps a postal code to its city, with a user code, country code and country abbreviation; Id
 * starts from GuidHelper.GetUUID().
 */
namespace miteRen.Core.Domain.Client.Entities;

public class PostalNumber : Common.Interfaces.IEntityWithId<string>
{
    public string Id { get; set; } = Common.Utils.GuidHelper.GetUUID();

    public string Code { get; set; } = string.Empty;

    public string City { get; set; } = string.Empty;

    public string CodeUser { get; set; } = string.Empty;

    public string CountryCode { get; set; } = string.Empty;

    public string CountryAbbreviation { get; set; } = string.Empty;
}
