/*
 * Item group with an id and a name. GetValue returns a property's value by exact, case-sensitive
 * name, or null when no property matches.
 */
using miteRen.Common.Extensions;

namespace miteRen.Common.DTOs;

public class ItemGroupDto
    {
    public string Id { get; set; } = string.Empty;
        
    public string Name { get; set; } = string.Empty;

    public object GetValue(string PropertyName)
    {
        return this.GetAllProperties().Where(f => f.Name.Equals(PropertyName)).FirstOrDefault()?.GetValue(this);
    }
}
