/*
 * Records, for one nested report property, the type declaring it, its dotted path and its original
 * descriptor. ReportDataList attaches one to each descriptor it builds below the top level, and
 * all three values are read-only after construction.
 */
using System.ComponentModel;

namespace miteRen.Device.Common.Model.Reporting;

public class ReportComplexPropertyAttribute : Attribute
{
    private readonly PropertyDescriptor _propertyDescriptior;
    private readonly string _propertyPath;
    private readonly Type _rootType;

    public ReportComplexPropertyAttribute(Type rootType, string propertyPath, PropertyDescriptor propertyDescriptor)
    {
        _rootType = rootType;
        _propertyPath = propertyPath;
        _propertyDescriptior = propertyDescriptor;
    }

    public PropertyDescriptor PropertyInfo => _propertyDescriptior;

    public string PropertyPath => _propertyPath;

    public Type RootType => _rootType;
}
