namespace miteRen.Common.Attributes;

/// <summary>
/// Marks a component property that holds a localizer.
/// </summary>
[AttributeUsage(AttributeTargets.Property)]
public class PropertyLocAttribute : Attribute
{
}
