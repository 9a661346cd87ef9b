/*
 * Builds a tree of report field nodes by reflecting over public properties that carry
 * ReportItemFieldMetadataAttribute, recursing into collection and class-typed properties so each
 * node's Children describe the element or object type. While the tree is built, each node derives
 * its dotted path, depth and enclosing collection names from its parent. GetFieldList returns the
 * top-level nodes, and GetFieldByCode rebuilds the tree and searches it by code id, level by
 * level.
 */
using miteRen.Device.Common.DataAnnotations;
using miteRen.Device.Common.Model.Reporting;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace miteRen.Device.Common.Utilities
{
    public static class ReportFieldsReflectionHelper
    {
        /// <summary>
        /// Adds a node per qualifying property to parent.Children, or to a fresh list when parent
        /// is null, and returns that list as an array, including any children the parent already
        /// held.
        /// </summary>
        private static ReportFieldNode[] GetNestedFieldList(ReportFieldNode parent, Type propertyType)
        {
            ReportFieldNode GenerateNode(ReportItemFieldMetadataAttribute repMetadata, PropertyInfo? prop)
            {

                ReportFieldNode node =  new();
                Type? propType = null;
                bool propTypeIsCollection = false;
                bool propTypeIsComplexObject = false;
                string propertyName = string.Empty;

                if (prop != null)
                {
                    propertyName = prop.Name;
                    // A generic property keeps its first type argument, so List<Item> gives Item
                    // and int? gives int.
                    propType = prop.PropertyType.IsGenericType ? prop.PropertyType.GenericTypeArguments[0] : prop.PropertyType;
                    // Collection means the declared type implements non-generic IList, as List<T>
                    // does; such lists are classes too, so they are also flagged complex.
                    propTypeIsCollection = prop.PropertyType.GetInterface("IList") != null;
                    propTypeIsComplexObject = prop.PropertyType.IsClass && !prop.PropertyType.IsValueType && prop.PropertyType != typeof(string);
                }

                node.Metadata.CategoryId = repMetadata.CategoryId;
                node.Metadata.CodeId = repMetadata.CodeId;
                node.Metadata.FieldOrParamName = propertyName;
                node.Metadata.DescriptionLocalizerField = repMetadata.DescriptionLocalizerField;
                node.Metadata.LabelLocalizerField = repMetadata.LabelLocalizerField;
                node.Metadata.CaptionLocalizerField = repMetadata.CaptionLocalizerField;
                node.Metadata.FieldOrParamName = propertyName;

                node.Metadata.DataType = propType;
                node.Metadata.IsParameter = false;
                node.Metadata.IsCollection = propTypeIsCollection;
                node.Metadata.IsComplexObject = propTypeIsComplexObject;

                node.Metadata.DefaultDisplayFormat = repMetadata.DefaultDisplayFormat;
                node.Metadata.DefaultDisplayAffix = repMetadata.DefaultDisplayAffix;
                node.Metadata.LabelFromParameters = repMetadata.LabelFromParameters;

                if (parent != null)
                {
                    node.Metadata.ParentCollectionNames = parent.Metadata.ParentCollectionNames ?? "";
                    node.Metadata.FieldNamePath = parent.Metadata.FieldNamePath ?? "";
                }

                // Only a collection parent adds its own name, so plain object nesting leaves
                // CollectionLevel unchanged.
                if (parent != null && parent.Metadata.IsCollection)
                {
                    if (!string.IsNullOrEmpty(node.Metadata.ParentCollectionNames)) node.Metadata.ParentCollectionNames += ';';
                    node.Metadata.ParentCollectionNames += parent.Metadata.FieldOrParamName;
                }

                if (!string.IsNullOrEmpty(node.Metadata.FieldNamePath))
                {
                    node.Metadata.FieldNamePath += '.';
                }

                // Parent path "Order.Lines" with property "Qty" gives "Order.Lines.Qty" and
                // FieldLevel 2; top-level properties get level 0.
                node.Metadata.FieldNamePath += node.Metadata.FieldOrParamName;
                node.Metadata.FieldLevel = node.Metadata.FieldNamePath.Split('.').Length - 1;
                // "Orders;Lines" gives CollectionLevel 2; an empty value gives 0.
                node.Metadata.CollectionLevel = string.IsNullOrEmpty(node.Metadata.ParentCollectionNames) ? 0 : node.Metadata.ParentCollectionNames.Split(';').Length;

                return node;
            }

            // With a parent, new nodes go straight into its Children, which is how the recursive
            // call below fills each subtree.
            var list = parent == null ? [] : parent.Children;

            foreach (PropertyInfo info in propertyType.GetProperties())
            {
                if (!info.PropertyType.IsArray)
                {
                    if (Attribute.GetCustomAttribute(info, typeof(ReportItemFieldMetadataAttribute)) is ReportItemFieldMetadataAttribute repMetadata)
                    {

                        ReportFieldNode node = GenerateNode(repMetadata, info);
                        list.Add(node);

                        if (node.Metadata.IsCollection || node.Metadata.IsComplexObject)
                        {
                            Type inType = info.PropertyType;
                            if (inType.IsGenericType)
                            {
                                inType = inType.GetGenericArguments()[0];
                            }
                            GetNestedFieldList(node, inType);
                        }
                    }
                }
            }
            return [.. list];
        }

        /// <summary>
        /// Returns top-level nodes only; deeper fields are reached through Children.
        /// </summary>
        public static ReportFieldNode[] GetFieldList(Type objectType) => GetNestedFieldList(null, objectType);

        /// <summary>
        /// Searches for a field node by its code id, descending into complex child objects.
        /// </summary>
        /// <param name="code">code id of the field</param>
        /// <param name="objectType">trait/parent object type for which this has to be evaluated</param>
        /// <returns></returns>
        public static ReportFieldNode GetFieldByCode(string code, Type objectType, ReportFieldNode? parentNode = null)
        {
            // Returned unchanged when nothing matches, so callers get an empty node rather than
            // null.
            ReportFieldNode node = new();
            var fieldNodes = GetNestedFieldList(parentNode, objectType);

            // Codes starting with '#' are kept; others lose trailing '#' characters, so "A1#"
            // becomes "A1".
            if (!code.StartsWith('#'))
                code = code.Trim('#');

            // A match at this level wins, taking the first in property order.
            if (fieldNodes.Where(w => w.Metadata.CodeId == code).Any())
                node = fieldNodes.Where(w => w.Metadata.CodeId == code).First();

            else
            {
                // Otherwise each complex node with children is searched recursively, passed as
                // parentNode so the rebuilt subtree keeps its path.
                foreach (var model in fieldNodes.Where(w => w.Children.Any()))
                {
                    if (model.Metadata.DataType != null && model.Metadata.IsComplexObject)
                    {
                        ReportFieldNode? sub = GetFieldByCode(code, model.Metadata.DataType, model);
                        if (sub != null && sub.Metadata.CodeId == code)
                        {
                            node = sub;
                            // A match in the same category as its containing node ends the search;
                            // otherwise later matches overwrite earlier ones.
                            if (sub.Metadata.CategoryId == model.Metadata.CategoryId)
                                break;
                        }
                    }
                }
            }
            return node;
        }
    }
}
