/*
 * Describes a company entry with its type, code, name, VAT number and an active flag.
 */
namespace miteRen.Common.DTOs;

using miteRen.Common.Enumerations;
using miteRen.Common.Utils;

public class CompanyDto
{
    /// <summary>
    /// Property initializers run before this body, so every new instance ends up with Id from
    /// GuidHelper.GetUUID, and Active starts true instead of false.
    /// </summary>
    public CompanyDto()
    {
        this.Id = GuidHelper.GetUUID();
        Active = true;
    }

    public string Id { get; set; } = null!;

    public CompanyType CompanyType { get; set; }

    public string CompanyId { get; set; } = string.Empty;

    public string CompanyName { get; set; } = string.Empty;

    public string VatNumber { get; set; } = string.Empty;

    public bool Active { get; set; }
}
