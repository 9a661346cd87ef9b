using System.ComponentModel;

namespace miteRen.Device.Common.Model.Reporting;

/// <summary>
/// A nested property seen from the list item under its dotted name, e.g. "Customer.Name": the
/// value is read by walking the path's leading parts from the item, then the inner descriptor.
/// A null on the way gives null.
/// </summary>
public class ReportComplexPropertyDescriptor : PropertyDescriptor
{
    private readonly PropertyDescriptor _inner;
    private readonly string[] _path;

    public ReportComplexPropertyDescriptor(string name, PropertyDescriptor inner, Attribute[] attributes) : base(name, attributes)
    {
        _inner = inner;
        _path = name.Split('.')[..^1];
    }

    private object? Owner(object? component)
    {
        foreach (var part in _path)
        {
            if (component == null) return null;
            component = component.GetType().GetProperty(part)?.GetValue(component);
        }
        return component;
    }

    public override Type ComponentType => _inner.ComponentType;
    public override bool IsReadOnly => _inner.IsReadOnly;
    public override Type PropertyType => _inner.PropertyType;
    public override bool CanResetValue(object component) => false;
    public override object? GetValue(object? component) => Owner(component) is { } owner ? _inner.GetValue(owner) : null;
    public override void ResetValue(object component) { }
    public override void SetValue(object? component, object? value) { if (Owner(component) is { } owner) _inner.SetValue(owner, value); }
    public override bool ShouldSerializeValue(object component) => false;
}
