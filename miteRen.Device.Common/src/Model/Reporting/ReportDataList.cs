/*
 * Supplies a flattened property list for a list of report items, so that binding sees nested
 * ReportItemBase properties under dotted names. GetItemProperties returns one shared collection
 * that grows across calls, and a cache key per list type stops the same type from being added
 * twice. CollectPropertyDescriptors walks properties recursively, wrapping the nested ones.
 */
using miteRen.Device.Common.DataAnnotations;
using System.Collections.Concurrent;
using System.ComponentModel;
// ReSharper disable ObjectCreationAsStatement
// ReSharper disable HeapView.PossibleBoxingAllocation
// ReSharper disable HeapView.ObjectAllocation.Possible

namespace miteRen.Device.Common.Model.Reporting;

public class ReportDataList<T> : List<T>, ITypedList
{
    #region ITypedList Implementation

    /// <summary>
    /// Shared by every call and only ever added to, so the properties of T and of any nested list
    /// item types end up in this one collection.
    /// </summary>
    readonly PropertyDescriptorCollection _collection = new([]);
    readonly Dictionary<string, bool> _createdMap = [];
    /// <summary>
    /// Holds the types on the current recursion path. A type already on the path is not expanded
    /// again, which stops cycles, and it is removed on exit so sibling properties can still expand
    /// it.
    /// </summary>
    readonly HashSet<Type> _visitingTypes = [];

    public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
    {
        if (listAccessors is { Length: > 0 })
        {
            var last = listAccessors[^1];
            var lastType = last.PropertyType;
            if (lastType is { IsGenericType: true } && lastType.GetGenericTypeDefinition() == typeof(ReportDataList<>))
            {
                // For a nested ReportDataList accessor, the item type's properties are added
                // without a prefix into the same shared collection.
                var itemType = lastType.GetGenericArguments()[0];

                // The cache key is the accessor name and item type. A repeated key returns the
                // collection without adding anything.
                if (!_createdMap.TryAdd(last.Name + "|" + itemType.FullName, true))
                {
                    return _collection;
                }
                CollectPropertyDescriptors(itemType);
                return _collection;
            }
        }

        if (!_createdMap.TryAdd(typeof(T).Name, true))
        {
            return _collection;
        }
        CollectPropertyDescriptors(typeof(T));
        return _collection;
    }

    private void CollectPropertyDescriptors(Type itemType, string parentComplexPath = "")
    {
        var parentPath = string.IsNullOrEmpty(parentComplexPath) ? "" : parentComplexPath + ".";
        _visitingTypes.Add(itemType);

        foreach (var prop in TypeDescriptor.GetProperties(itemType))
        {
            if (prop is PropertyDescriptor propDesc)
            {
                if (string.IsNullOrEmpty(parentComplexPath))
                    _collection.Add(propDesc);
                else
                {
                    var propAttr = new Attribute[propDesc.Attributes.Count + 1];
                    propDesc.Attributes.CopyTo(propAttr, 0);
                    propAttr[^1] = new ReportComplexPropertyAttribute(itemType, parentPath + propDesc.Name, propDesc);
                    // Example: for a property Customer whose type derives from ReportItemBase and
                    // has Name, the walk adds Customer unchanged, then a wrapped descriptor named
                    // Customer.Name whose attribute path is Customer.Name.
                    var rpd = new ReportComplexPropertyDescriptor(parentComplexPath + "." + propDesc.Name, propDesc, propAttr);
                    _collection.Add(rpd);
                }
                if (propDesc.PropertyType.IsSubclassOf(typeof(ReportItemBase)) && !_visitingTypes.Contains(propDesc.PropertyType))
                    CollectPropertyDescriptors(propDesc.PropertyType, parentPath + propDesc.Name);
            }
        }
        _visitingTypes.Remove(itemType);
    }

    /// <summary>
    /// The accessors are ignored, so nested lists also report T's name.
    /// </summary>
    public string GetListName(PropertyDescriptor[] listAccessors)
    {
        return typeof(T).Name;
    }

    #endregion
}
