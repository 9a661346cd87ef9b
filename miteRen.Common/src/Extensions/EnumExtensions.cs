/*
 * Reads custom attributes placed on enum members through reflection.
 */
using System;
using System.Reflection;

namespace miteRen.Common.Extensions
{
    public static class EnumExtensions
    {
        public static TAttribute? GetAttribute<TAttribute>(this Enum value) where TAttribute : Attribute
        {
            // ToString gives the member name, but an undefined numeric value or a flags
            // combination gives a number or a comma list, no field matches, and null is returned.
            FieldInfo? field = value.GetType().GetField(value.ToString());
            if (field == null)
            {
                return null;
            }

            return field.GetCustomAttribute<TAttribute>();
        }

        public static TResult? GetAttributeValue<TAttribute, TResult>(this Enum value, Func<TAttribute, TResult> valueSelector) where TAttribute : Attribute
        {
            var attr = value.GetAttribute<TAttribute>();
            if (attr != null)
            {
                return valueSelector(attr);
            }

            return default;
        }
    }
}
