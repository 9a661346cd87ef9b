/*
 * Describes one named parameter by its type, value and attributes.
 */
namespace miteRen.Common.Models;

public class ParameterModel
{
    public string Name { get; set; } = string.Empty;
    public Type Type { get; set; } = typeof(object);
    public object? Value { get; set; }
    public object[] Attributes { get; set; } = [];

    /// <summary>
    /// Name "Rate", Value 5 and Type typeof(int) give "Rate: 5 (Int32)"; a null Value leaves a
    /// blank.
    /// </summary>
    public override string ToString()
    {
        return $"{Name}: {Value} ({Type.Name})";
    }
}
