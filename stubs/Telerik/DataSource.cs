// Stand-in for Telerik.DataSource (part of Telerik UI for Blazor, not served): request/result types and
// ToDataSourceResult doing real filtering, sorting and paging in memory.
using System.Collections;
using System.Globalization;

namespace Telerik.DataSource
{
    public enum ListSortDirection { Ascending, Descending }
    public enum FilterCompositionLogicalOperator { And, Or }
    public enum FilterOperator
    {
        IsLessThan, IsLessThanOrEqualTo, IsEqualTo, IsNotEqualTo, IsGreaterThanOrEqualTo, IsGreaterThan,
        StartsWith, EndsWith, Contains, IsContainedIn, DoesNotContain, IsNull, IsNotNull, IsEmpty, IsNotEmpty,
        IsNullOrEmpty, IsNotNullOrEmpty
    }

    public interface IFilterDescriptor { }

    public class FilterDescriptor : IFilterDescriptor
    {
        public FilterDescriptor() { }
        public FilterDescriptor(string member, FilterOperator filterOperator, object? filterValue)
        { Member = member; Operator = filterOperator; Value = filterValue; }
        public string? Member { get; set; }
        public Type? MemberType { get; set; }
        public FilterOperator Operator { get; set; }
        public object? Value { get; set; }
    }

    public class FilterDescriptorCollection : List<IFilterDescriptor> { }

    public class CompositeFilterDescriptor : IFilterDescriptor
    {
        public FilterCompositionLogicalOperator LogicalOperator { get; set; }
        public FilterDescriptorCollection FilterDescriptors { get; set; } = new();
    }

    public class SortDescriptor
    {
        public SortDescriptor() { }
        public SortDescriptor(string member, ListSortDirection direction) { Member = member; SortDirection = direction; }
        public string? Member { get; set; }
        public ListSortDirection SortDirection { get; set; }
    }

    public class GroupDescriptor : SortDescriptor
    {
        public Type? MemberType { get; set; }
    }

    public class DataSourceRequest
    {
        public int Page { get; set; } = 1;
        public int PageSize { get; set; }
        public int Skip { get; set; }
        public IList<SortDescriptor> Sorts { get; set; } = new List<SortDescriptor>();
        public IList<IFilterDescriptor> Filters { get; set; } = new List<IFilterDescriptor>();
        public IList<GroupDescriptor> Groups { get; set; } = new List<GroupDescriptor>();
    }

    public class DataSourceResult
    {
        public IEnumerable Data { get; set; } = Array.Empty<object>();
        public int Total { get; set; }
    }
}

namespace Telerik.DataSource.Extensions
{
    public static class QueryableExtensions
    {
        /// <summary>
        /// Request Groups are ignored here, so Data is always the flat list of items; Telerik
        /// groups the result and returns group objects in Data when Groups is set.
        /// </summary>
        public static DataSourceResult ToDataSourceResult(this IEnumerable source, DataSourceRequest request)
        {
            var items = source.Cast<object>().Where(i => request.Filters.All(f => Matches(i, f)));
            IOrderedEnumerable<object>? ordered = null;
            foreach (var s in request.Sorts)
            {
                Func<object, object?> key = i => Telerik.Blazor.Conv.Field(i, s.Member);
                var cmp = Comparer<object?>.Create(Compare);
                ordered = ordered == null
                    ? (s.SortDirection == ListSortDirection.Ascending ? items.OrderBy(key, cmp) : items.OrderByDescending(key, cmp))
                    : (s.SortDirection == ListSortDirection.Ascending ? ordered.ThenBy(key, cmp) : ordered.ThenByDescending(key, cmp));
            }
            var list = (ordered ?? items).ToList();
            IEnumerable<object> page = list;
            if (request.PageSize > 0)
            {
                var skip = request.Skip > 0 ? request.Skip : (Math.Max(request.Page, 1) - 1) * request.PageSize;
                page = list.Skip(skip).Take(request.PageSize);
            }
            return new DataSourceResult { Data = page.ToList(), Total = list.Count };
        }

        public static DataSourceResult ToDataSourceResult(this IQueryable source, DataSourceRequest request)
            => ((IEnumerable)source).ToDataSourceResult(request);

        public static int Count(this IQueryable source) => Queryable.Count(source.Cast<object>());

        private static bool Matches(object item, IFilterDescriptor filter)
        {
            if (filter is CompositeFilterDescriptor c)
                return c.FilterDescriptors.Count == 0 || (c.LogicalOperator == FilterCompositionLogicalOperator.And
                    ? c.FilterDescriptors.All(f => Matches(item, f))
                    : c.FilterDescriptors.Any(f => Matches(item, f)));
            var d = (FilterDescriptor)filter;
            var v = Telerik.Blazor.Conv.Field(item, d.Member);
            var text = Convert.ToString(v, CultureInfo.CurrentCulture) ?? "";
            var arg = Convert.ToString(d.Value, CultureInfo.CurrentCulture) ?? "";
            var ic = StringComparison.CurrentCultureIgnoreCase;
            return d.Operator switch
            {
                FilterOperator.IsNull => v == null,
                FilterOperator.IsNotNull => v != null,
                FilterOperator.IsEmpty => v is string { Length: 0 },
                FilterOperator.IsNotEmpty => v is not string { Length: 0 },
                FilterOperator.IsNullOrEmpty => string.IsNullOrEmpty(text),
                FilterOperator.IsNotNullOrEmpty => !string.IsNullOrEmpty(text),
                FilterOperator.StartsWith => text.StartsWith(arg, ic),
                FilterOperator.EndsWith => text.EndsWith(arg, ic),
                FilterOperator.Contains => text.Contains(arg, ic),
                FilterOperator.DoesNotContain => !text.Contains(arg, ic),
                FilterOperator.IsContainedIn => arg.Contains(text, ic),
                FilterOperator.IsEqualTo => Compare(v, d.Value) == 0,
                FilterOperator.IsNotEqualTo => Compare(v, d.Value) != 0,
                FilterOperator.IsLessThan => Compare(v, d.Value) < 0,
                FilterOperator.IsLessThanOrEqualTo => Compare(v, d.Value) <= 0,
                FilterOperator.IsGreaterThan => Compare(v, d.Value) > 0,
                _ => Compare(v, d.Value) >= 0,
            };
        }

        private static int Compare(object? a, object? b)
        {
            if (a == null || b == null) return a == null ? (b == null ? 0 : -1) : 1;
            if (a is string sa) return string.Compare(sa, Convert.ToString(b, CultureInfo.CurrentCulture), StringComparison.CurrentCultureIgnoreCase);
            if (a is IComparable ca)
            {
                try { return ca.CompareTo(b.GetType() == a.GetType() ? b : Convert.ChangeType(b, Nullable.GetUnderlyingType(a.GetType()) ?? a.GetType(), CultureInfo.CurrentCulture)); }
                catch (Exception) { }
            }
            return string.Compare(a.ToString(), b.ToString(), StringComparison.CurrentCulture);
        }
    }
}
