/*
 * Holds an analytic's code and name for grid columns, with IdName as the combined display text.
 */
namespace miteRen.Common.DTOs;

using miteRen.Common.Attributes.CodeTableSearch;
using System;

public class AnalyticDto
{
    /// <summary>
    /// A null or empty Id gives the trimmed Name alone; otherwise the code in parentheses comes
    /// before the name.
    /// </summary>
    public string IdName => string.IsNullOrEmpty(Id) ? Name.Trim() : $"({Id}) {Name}".Trim();

    [GridColumn(Name = "Analytic.Code")]
    public string Id { get; set; } = string.Empty;

    [GridColumn(Name = "Analytic.Name")]
    public string Name { get; set; } = string.Empty;
}
