/*
 * Gathers general helpers: decimal rounding and discount arithmetic, combining of predicate
 * expressions, string truncation and splitting, list batching, and reflection-based property
 * copying. The copy methods pair properties by name. They copy a value when the types match or
 * differ only by a generic wrapper, map enums with Enum.ToObject, and convert between double and
 * decimal through ZenmerexChangeType. ResetOnlyNullValues plugs into an AutoMapper map and, after
 * mapping, replaces null destination properties with defaults, finding them through
 * GetAllProperties. No helper keeps state between calls.
 */
using System.Linq.Expressions;
using System.Reflection;
using AutoMapper;

namespace miteRen.Common.Extensions
{
    public static class Extensions
    {
        #region RoundTo
        /// <summary>
        /// Midpoint values round away from zero by default, so 2.345m.RoundTo(2) gives 2.35m,
        /// whereas Math.Round's own default (banker's rounding) would give 2.34m.
        /// </summary>
        public static decimal RoundTo(this decimal value, int numberOfDecimals, MidpointRounding mode = MidpointRounding.AwayFromZero) => Math.Round(value, numberOfDecimals, mode);

        public static decimal RoundTo2(this decimal value, MidpointRounding mode = MidpointRounding.AwayFromZero) => Math.Round(value, 2, mode);

        public static decimal RoundTo4(this decimal value, MidpointRounding mode = MidpointRounding.AwayFromZero) => Math.Round(value, 4, mode);

        /// <summary>
        /// A null input is rounded as 0m, so these nullable overloads never return null; a null
        /// decimal? passed to RoundTo2 gives 0m.
        /// </summary>
        public static decimal? RoundTo(this decimal? value, int numberOfDecimals, MidpointRounding mode = MidpointRounding.AwayFromZero) => Math.Round(value ?? 0m, numberOfDecimals, mode);

        public static decimal? RoundTo2(this decimal? value, MidpointRounding mode = MidpointRounding.AwayFromZero) => Math.Round(value ?? 0m, 2, mode);

        public static decimal? RoundTo4(this decimal? value, MidpointRounding mode = MidpointRounding.AwayFromZero) => Math.Round(value ?? 0m, 4, mode);
        #endregion

        #region Calc values with discount
        /// <summary>
        /// The percent is clamped to 0..100, so for a non-negative value the result lies between 0
        /// and value: 200m with 15 gives 200 × 0.85 = 170m, and 150 as percent is treated as 100
        /// and gives 0m.
        /// </summary>
        public static decimal CalculateValueWithDiscount(this decimal value, decimal discountPercent)
        {
            if (discountPercent < 0)
                discountPercent = 0;

            if (discountPercent > 100)
                discountPercent = 100;

            return value * (1.0m - discountPercent / 100.0m);
        }
        #endregion

        /// <summary>
        /// A null expr1 returns expr2 unchanged, so a predicate can be built up in a loop starting
        /// from null. Otherwise expr2 is invoked with expr1's parameters so both bodies test the
        /// same element, and OrElse short-circuits, so expr2 only runs when expr1 is false.
        /// </summary>
        public static Expression<Func<T, bool>> Or<T>(this Expression<Func<T, bool>> expr1, Expression<Func<T, bool>> expr2)
        {
            if (expr1 == null)
                return expr2;

            var invokedExpr = Expression.Invoke(expr2, expr1.Parameters.Cast<Expression>());
            return Expression.Lambda<Func<T, bool>>(Expression.OrElse(expr1.Body, invokedExpr), expr1.Parameters);
        }
        /// <summary>
        /// Same construction as Or but joined with AndAlso, so expr2 runs only when expr1 holds; if
        /// both arguments are null the result is null.
        /// </summary>
        public static Expression<Func<T, bool>> And<T>(this Expression<Func<T, bool>> expr1, Expression<Func<T, bool>> expr2)
        {
            if (expr1 == null)
                return expr2;

            var invokedExpr = Expression.Invoke(expr2, expr1.Parameters.Cast<Expression>());
            return Expression.Lambda<Func<T, bool>>(Expression.AndAlso(expr1.Body, invokedExpr), expr1.Parameters);
        }

        /// <summary>
        /// Null or empty input comes back as it is, and a negative length counts as 0, so no length
        /// throws: "abcdef" with 3 gives "abc", and with 10 the whole string.
        /// </summary>
        public static string ZenmerexLeft(this string str, int maxLength)
        {
            if (string.IsNullOrEmpty(str))
                return str;

            if (maxLength < 0)
                maxLength = 0;

            return str.Substring(0, Math.Min(str.Length, maxLength));
        }

        /// <summary>
        /// Without splitName, or for values of at most 40 characters, the first part is the first
        /// 40 characters and the second is empty. With splitName and a longer value, the cut moves
        /// back to the last space inside those 40 characters. For a 50-character value whose last
        /// space in the first 40 is at index 30, name is characters 0..29 and name2 is everything
        /// from index 31, so name2 has no length limit.
        /// </summary>
        public static (string, string) VPIPartnerRazdeliNaziv(this string value, bool splitName = false)
        {
            string name = value.ZenmerexLeft(40);
            var name2 = string.Empty;
            if (splitName && value.Length > 40)
            {
                var lastWhitespace = name.LastIndexOf(' ');
                name = lastWhitespace < 39 ? value.ZenmerexLeft(lastWhitespace) : value.ZenmerexLeft(40);
                name2 = value.Substring(lastWhitespace + 1);
            }

            return (name, name2);
        }

        /// <summary>
        /// Returns the public instance properties of the runtime type, inherited ones included, in
        /// the order reflection reports them.
        /// </summary>
        public static List<PropertyInfo> GetAllProperties(this object self)
        {
            var list = new List<PropertyInfo>();
            foreach (PropertyInfo item in self.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                list.Add(item);
            }

            return list;
        }

        /// <summary>
        /// The reset runs in AfterMap, so it sees the destination after AutoMapper has filled it,
        /// touches only properties still null, and skips a null destination. Ignore names are
        /// compared case-insensitively through ToUpper, and two ignore names differing only by case
        /// make ToDictionary throw. Nullable char becomes '0', nullable DateTime becomes
        /// DateTime.Now, other nullable value types get their default, a null string becomes "",
        /// and other reference types stay null.
        /// </summary>
        public static IMappingExpression<TSource, TDestination> ResetOnlyNullValues<TSource, TDestination>(this IMappingExpression<TSource, TDestination> self, params string[] ignoreProperties)
        {
            return self.AfterMap((source, dest) =>
            {
                dest?.GetAllProperties()?.ForEach((prop) =>
                {
                    if (prop.CanWrite)
                    {
                        Dictionary<string, string> dict = ignoreProperties.ToDictionary(x => x.ToUpper());
                        if (prop.GetValue(dest) == null && !dict.ContainsKey(prop.Name.ToUpper()))
                        {
                            if (Nullable.GetUnderlyingType(prop.PropertyType) != null)
                            {
                                if (prop.PropertyType.GenericTypeArguments[0] == typeof(char))
                                {
                                    prop.SetValue(dest, '0');
                                }
                                else if (prop.PropertyType.GenericTypeArguments[0] == typeof(DateTime))
                                {
                                    prop.SetValue(dest, DateTime.Now);
                                }
                                else if (prop.PropertyType.GenericTypeArguments[0] == typeof(string))
                                {
                                    prop.SetValue(dest, "");
                                }
                                else if (prop.PropertyType.GenericTypeArguments[0].IsValueType && prop.PropertyType.GenericTypeArguments[0] != typeof(DateTime))
                                {
                                    prop.SetValue(dest, Activator.CreateInstance(prop.PropertyType.GenericTypeArguments[0]));
                                }

                            }
                            else
                            {
                                if (prop.PropertyType == typeof(char))
                                {
                                    prop.SetValue(dest, '0');
                                }
                                else if (prop.PropertyType == typeof(DateTime))
                                {
                                    prop.SetValue(dest, Activator.CreateInstance(prop.PropertyType));
                                }
                                else if (prop.PropertyType == typeof(string))
                                {
                                    prop.SetValue(dest, "");
                                }
                                else if (prop.PropertyType.IsValueType && prop.PropertyType != typeof(DateTime))
                                {
                                    prop.SetValue(dest, Activator.CreateInstance(prop.PropertyType));
                                }
                            }
                        }
                    }
                });
            });
        }

        /// <summary>
        /// Items are numbered in order and grouped by index / batchSize, so batches keep source
        /// order and only the last can be short: 5 items with size 2 give [0,1], [2,3], [4]. Empty
        /// input gives an empty list, and a batchSize of 0 throws DivideByZeroException when ToList
        /// runs the query.
        /// </summary>
        public static List<List<T>> BatchList<T>(this IEnumerable<T> sourceList, int batchSize)
        {
            var listBySelection = sourceList
                .Select((item, index) => new { Item = item, Index = index })
                .GroupBy(x => x.Index / batchSize)
                .Select(group => group.Select(x => x.Item).ToList())
                .ToList();
            return listBySelection;
        }

        /// <summary>
        /// Any generic type is reduced to its first type argument, not only Nullable: int? gives
        /// int, but a List&lt;string&gt; property gives string.
        /// </summary>
        public static Type ZenmerexGetPropertyValueType(this PropertyInfo prop)
        {
            if (prop.PropertyType.IsGenericType)
            {
                return prop.PropertyType.GenericTypeArguments[0];
            }

            return prop.PropertyType;
        }

        /// <summary>
        /// For a Nullable target, null passes through as null and other values are converted to the
        /// underlying type, so 1.5d with typeof(decimal?) gives 1.5m. Other targets go straight to
        /// Convert.ChangeType, which needs an IConvertible value and throws OverflowException, for
        /// instance for a double beyond decimal's range.
        /// </summary>
        public static object ZenmerexChangeType(this object value, Type type)
        {
            var targetType = Nullable.GetUnderlyingType(type);
            if (targetType != null)
            {
                if (value == null)
                    return null;

                type = targetType;
            }

            return Convert.ChangeType(value, type);
        }

        /// <summary>
        /// Copies values onto self from parent, pairing the two runtime types' properties by name,
        /// and does nothing if either argument is null. A value is copied when the types are equal,
        /// when self's property wraps parent's type (int? from int), or when both unwrap to the
        /// same type and the value is non-null (int from an int? that has a value).
        /// </summary>
        public static void CopyPropertiesFrom(this object self, object parent)
        {
            if (self == null || parent == null)
                return;

            var typeParent = parent.GetType().GetProperties();
            var typeSelf = self.GetType().GetProperties();
            var dict = new Dictionary<string, PropertyInfo>();

            foreach (var propertyInfo in typeSelf)
            {
                // Add throws if self's type reports two properties with one name, as when a
                // derived class hides a base property with new.
                dict.Add(propertyInfo.Name, propertyInfo);
            }

            foreach (var propertyInfo in typeParent)
            {
                if (dict.TryGetValue(propertyInfo.Name, out var propertyInfo1))
                {
                    var valueParent = propertyInfo.GetValue(parent);
                    var selfType = propertyInfo1.PropertyType;
                    var selfType2 = selfType;

                    if (selfType2.IsGenericType)
                    {
                        selfType2 = selfType2.GenericTypeArguments[0];
                    }
                    var parentType = propertyInfo.PropertyType;
                    var parentType2 = parentType;
                    if (parentType2.IsGenericType)
                    {
                        parentType2 = parentType2.GenericTypeArguments[0];
                    }

                    // Any pair outside these cases and the double/decimal pairs below, such as int
                    // to long, is skipped without error.
                    if (propertyInfo1.CanWrite &&
                        ((selfType == parentType) ||
                         (selfType.IsGenericType && selfType.GenericTypeArguments[0] == parentType) ||
                         (selfType2 == parentType2 && valueParent != null)))
                    {
                        // Enum-typed targets are set through Enum.ToObject, and a null source
                        // value leaves the target unchanged.
                        if (propertyInfo1.ZenmerexGetPropertyValueType().IsEnum)
                        {
                            var value = propertyInfo.GetValue(parent);
                            if (value == null)
                            {
                                continue;
                            }
                            propertyInfo1.SetValue(self, Enum.ToObject(propertyInfo1.ZenmerexGetPropertyValueType(), value));
                        }
                        else
                        {
                            propertyInfo1.SetValue(self, propertyInfo.GetValue(parent));
                        }
                    }
                    else if (propertyInfo1.CanWrite && selfType2 == typeof(decimal) && parentType2 == typeof(double))
                    {
                        //convert double to decimal
                        if (selfType.IsGenericType || valueParent != null)
                            propertyInfo1.SetValue(self, valueParent != null ? valueParent.ZenmerexChangeType(selfType) : null);
                        else
                            propertyInfo1.SetValue(self, 0m);
                    }
                    else if (propertyInfo1.CanWrite && selfType2 == typeof(double) && parentType2 == typeof(decimal))
                    {
                        // Like the double-to-decimal branch above: a Nullable target takes null
                        // for a null source, a non-nullable one takes 0, and other values go
                        // through ZenmerexChangeType. There, a double that is NaN or outside
                        // decimal's range throws.
                        if (selfType.IsGenericType || valueParent != null)
                            propertyInfo1.SetValue(self, valueParent != null ? valueParent.ZenmerexChangeType(selfType) : null);
                        else
                            propertyInfo1.SetValue(self, 0d);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a new T and fills it from self's runtime properties, matched by name against T's
        /// properties, so a derived instance is cut down to T's members, and reference-typed values
        /// are shared, not cloned. Unlike CopyPropertiesFrom, a duplicate name overwrites instead
        /// of throwing. A null double or decimal source yields 0 even for a Nullable target.
        /// </summary>
        public static T CopyProperties<T>(this T self) where T : new()
        {
            if (self == null) return default;
            var typeParent = self.GetType().GetProperties();
            var typeSelf = typeof(T).GetProperties();
            var dict = new Dictionary<string, PropertyInfo>();

            foreach (var propertyInfo in typeSelf)
            {
                dict[propertyInfo.Name] = propertyInfo;
            }

            // Properties that are not copied keep whatever T's parameterless constructor sets.
            var newValues = new T();

            foreach (var propertyInfo in typeParent)
            {
                if (dict.TryGetValue(propertyInfo.Name, out var propertyInfo1))
                {
                    var valueParent = propertyInfo.GetValue(self);
                    var selfType = propertyInfo1.PropertyType;
                    var selfType2 = selfType.IsGenericType ? selfType.GenericTypeArguments[0] : selfType;

                    var parentType = propertyInfo.PropertyType;
                    var parentType2 = parentType.IsGenericType ? parentType.GenericTypeArguments[0] : parentType;

                    if (propertyInfo1.CanWrite &&
                        ((selfType == parentType) ||
                         (selfType.IsGenericType && selfType.GenericTypeArguments[0] == parentType) ||
                         (selfType2 == parentType2 && valueParent != null)))
                    {
                        if (propertyInfo1.ZenmerexGetPropertyValueType().IsEnum)
                        {
                            if (valueParent == null)
                            {
                                continue;
                            }
                            propertyInfo1.SetValue(newValues, Enum.ToObject(propertyInfo1.ZenmerexGetPropertyValueType(), valueParent));
                        }
                        else
                        {
                            propertyInfo1.SetValue(newValues, valueParent);
                        }
                    }
                    else if (propertyInfo1.CanWrite && selfType2 == typeof(decimal) && parentType2 == typeof(double))
                    {
                        //convert double to decimal
                        propertyInfo1.SetValue(newValues, valueParent != null ? valueParent.ZenmerexChangeType(selfType) ?? 0m : 0m);
                    }
                    else if (propertyInfo1.CanWrite && selfType2 == typeof(double) && parentType2 == typeof(decimal))
                    {
                        propertyInfo1.SetValue(newValues, valueParent != null ? valueParent.ZenmerexChangeType(selfType) ?? 0d : 0d);
                    }
                }
            }

            return newValues;
        }

        /// <summary>
        /// The ignored property names given one by one (the register view model's copy constructor
        /// passes them so).
        /// </summary>
        public static void CopyPropertiesFrom(this object self, object parent, params string[] ignoreFields)
            => CopyPropertiesFrom(self, parent, ignoreFields.ToList());

        /// <summary>
        /// Same copying rules as the two-argument overload, but target properties named in
        /// ignoreFields are left out of the lookup and so are never written. The match is exact and
        /// case-sensitive, unlike the ignore list of ResetOnlyNullValues.
        /// </summary>
        public static void CopyPropertiesFrom(this object self, object parent, List<string> ignoreFields)
        {
            if (self == null || parent == null)
                return;

            var typeParent = parent.GetType().GetProperties();
            var typeSelf = self.GetType().GetProperties();
            var dict = new Dictionary<string, PropertyInfo>();

            foreach (var propertyInfo in typeSelf)
            {
                if (!ignoreFields.Contains(propertyInfo.Name))
                    dict.Add(propertyInfo.Name, propertyInfo);
            }

            foreach (var propertyInfo in typeParent)
            {
                if (dict.TryGetValue(propertyInfo.Name, out var propertyInfo1))
                {
                    var valueParent = propertyInfo.GetValue(parent);
                    var selfType = propertyInfo1.PropertyType;
                    var selfType2 = selfType;

                    if (selfType2.IsGenericType)
                    {
                        selfType2 = selfType2.GenericTypeArguments[0];
                    }
                    var parentType = propertyInfo.PropertyType;
                    var parentType2 = parentType;
                    if (parentType2.IsGenericType)
                    {
                        parentType2 = parentType2.GenericTypeArguments[0];
                    }

                    if (propertyInfo1.CanWrite &&
                        ((selfType == parentType) ||
                         (selfType.IsGenericType && selfType.GenericTypeArguments[0] == parentType) ||
                         (selfType2 == parentType2 && valueParent != null)))
                    {
                        if (propertyInfo1.ZenmerexGetPropertyValueType().IsEnum)
                        {
                            var value = propertyInfo.GetValue(parent);
                            if (value == null)
                            {
                                continue;
                            }
                            propertyInfo1.SetValue(self, Enum.ToObject(propertyInfo1.ZenmerexGetPropertyValueType(), value));
                        }
                        else
                        {
                            propertyInfo1.SetValue(self, propertyInfo.GetValue(parent));
                        }
                    }
                    else if (propertyInfo1.CanWrite && selfType2 == typeof(decimal) && parentType2 == typeof(double))
                    {
                        //convert double to decimal
                        if (selfType.IsGenericType || valueParent != null)
                            propertyInfo1.SetValue(self, valueParent != null ? valueParent.ZenmerexChangeType(selfType) : null);
                        else
                            propertyInfo1.SetValue(self, 0m);
                    }
                    else if (propertyInfo1.CanWrite && selfType2 == typeof(double) && parentType2 == typeof(decimal))
                    {
                        if (selfType.IsGenericType || valueParent != null)
                            propertyInfo1.SetValue(self, valueParent != null ? valueParent.ZenmerexChangeType(selfType) : null);
                        else
                            propertyInfo1.SetValue(self, 0d);
                    }
                }
            }
        }
    }
}
