/*
 * Holds a clerk's code and name for grid columns, with IdName as the combined display text.
 */
namespace miteRen.Common.DTOs;

using System;
using miteRen.Common.Attributes.CodeTableSearch;

public class ClerkDto
{
    /// <summary>
    /// An empty Id gives only the trimmed Name; otherwise the result is "(Id) Name", trimmed.
    /// </summary>
    public string IdName => string.IsNullOrEmpty(Id) ? Name.Trim() : $"({Id}) {Name}".Trim();

    [GridColumn(Name = "Clerk.Code")]
    public string Id { get; set; } = string.Empty;

    [GridColumn(Name = "Clerk.Name")]
    public string Name { get; set; } = string.Empty;
}
