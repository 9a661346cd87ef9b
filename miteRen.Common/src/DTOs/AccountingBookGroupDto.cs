/*
 * Holds an accounting book group's code and name for grid columns, with IdName as the combined
 * display text.
 */
namespace miteRen.Common.DTOs;

using System;
using miteRen.Common.Attributes.CodeTableSearch;

public class AccountingBookGroupDto
{
    /// <summary>
    /// A null or empty Id yields only the trimmed Name; Id "7" with Name "Main" yields "(7) Main".
    /// </summary>
    public string IdName => string.IsNullOrEmpty(Id) ? Name.Trim() : $"({Id}) {Name}".Trim();

    [GridColumn(Name = "AccountingBookGroup.Code")]
    public string Id { get; set; } = string.Empty;

    [GridColumn(Name = "AccountingBookGroup.Name")]
    public string Name { get; set; } = string.Empty;
}
