/*
 * Warehouse row with Code and Name labelled for grids. CodeName shows "(Code) Name", or only the
 * trimmed Name when Code is empty.
 */
using miteRen.Common.Attributes.CodeTableSearch;

namespace miteRen.Common.DTOs;

public class WarehouseDto
{
    [GridColumn(Name = "Warehouse.Code")]
    public string Code { get; set; } = string.Empty;
    [GridColumn(Name = "Warehouse.Name")]
    public string Name { get; set; } = string.Empty;
    public string CodeName => string.IsNullOrEmpty(Code) ? Name.Trim() : $"({Code}) {Name}".Trim();
}
