/*
 * Answers a Telerik grid read request in memory. It takes the ItemCopyDocumentDto rows from
 * GetDisplayedDocuments, narrows them with the request's filters, counts what is left, takes the
 * requested page and orders that page by DocumentYear, newest first. Each filter descriptor
 * becomes a predicate that reads the named property by reflection. The predicates of one composite
 * are joined with the And or Or extensions, following that composite's logical operator. DateTime
 * and decimal members are compared as nullable values, while other members and all text operators
 * work on upper-cased ToString text.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using miteRen.Common.DTOs;
using miteRen.Common.Extensions;
using miteRen.Common.Interfaces;
using Telerik.Blazor.Components;
using Telerik.DataSource;
using Telerik.DataSource.Extensions;

namespace miteRen.Presentation.Client.Shared.Components.Register
{
    public partial class ItemCopyDialogContent : ComponentBase, IComponentDataProvider, IComponentDataValidator
    {
        /// <summary>
        /// Composites are applied one after another, each with its own Where, so a row must pass
        /// every composite. Inside a composite, descriptors are joined by that composite's And or
        /// Or. For example, the composites [Name contains "A" Or Name contains "B"] and [Price &gt;
        /// 10] keep rows whose name holds A or B and whose price is above 10.
        /// </summary>
        private void OnPageRead(GridReadEventArgs args)
        {
            // The Where calls below are lazy, so no predicate runs until the sequence is
            // enumerated by Count further down.
            var displayedDocuments = GetDisplayedDocuments();
			int countFiltered;
			// With no filters, the full sequence goes straight to counting and paging.
			if (args.Request.Filters.Any())
            {
                // One pass per top-level filter entry; each entry yields one combined predicate
                // and one Where.
                for (int i = 0; i < args.Request.Filters.Count(); i++)
                {
                    // Each top-level entry must be a CompositeFilterDescriptor, because the
                    // explicit cast throws InvalidCastException for any other descriptor type.
                    var filterDescriptor = (CompositeFilterDescriptor)args.Request.Filters.ElementAt(i);
                    // The composite's operator decides, for every descriptor inside it, whether
                    // that descriptor's predicate is joined with And or with Or.
                    FilterCompositionLogicalOperator filterLogic = filterDescriptor.LogicalOperator;
                    // Reset for each composite, so predicates never carry over from one composite
                    // to the next.
                    Expression<Func<ItemCopyDocumentDto, bool>>? eWhere = null;
                    // The foreach casts each child to FilterDescriptor, which throws
                    // InvalidCastException for a child of another type. Each iteration has its own
                    // descriptor and property variables, so every lambda keeps the values from its
                    // own iteration.
                    foreach (FilterDescriptor descriptor in filterDescriptor.FilterDescriptors)
                    {
                        // Finds a public property whose name matches descriptor.Member exactly,
                        // case included. GetProperty returns null when no property matches.
                        var property = new ItemCopyDocumentDto().GetType().GetProperty(descriptor.Member);
                        // A descriptor that names no property of ItemCopyDocumentDto adds nothing
                        // to the predicate and is passed over without notice.
                        if (property!=null)
                        { 
                            // Each case builds a predicate that reads the property through the
                            // captured PropertyInfo, and reads descriptor.Value, only when the
                            // predicate is evaluated for a row.
                            switch (descriptor.Operator)
                            {
                                case FilterOperator.IsEqualTo:
                                    // Only a member type of exactly DateTime takes this branch.
                                    // DateTime? is a different Type, so a member of that type
                                    // falls through to the string branch.
                                    if (descriptor.MemberType == typeof(DateTime))
                                    {
                                        // The as cast gives null when the filter value is not a
                                        // boxed DateTime. Lifted == then matches only rows whose
                                        // value is also null. A set filter value matches only rows
                                        // with the same ticks, so the time part must match as
                                        // well.
                                        DateTime? dateTimeValue = descriptor.Value as DateTime?;
                                        if (filterLogic == FilterCompositionLogicalOperator.And)
                                            eWhere = eWhere.And(f => property.GetValue(f) as DateTime? == dateTimeValue);
                                        else
                                            eWhere = eWhere.Or(f => property.GetValue(f) as DateTime? == dateTimeValue);
                                    }
                                    else if (descriptor.MemberType == typeof(decimal))
                                    {
                                        // Same pattern as the DateTime case: a filter value that
                                        // is not a boxed decimal becomes null. Decimal equality
                                        // ignores trailing zeros, so a filter of 10.5m matches a
                                        // row holding 10.50m.
                                        decimal? decimalTimeValue = descriptor.Value as decimal?;
                                        if (filterLogic == FilterCompositionLogicalOperator.And)
                                            eWhere = eWhere.And(f => property.GetValue(f) as decimal? == decimalTimeValue);
                                        else
                                            eWhere = eWhere.Or(f => property.GetValue(f) as decimal? == decimalTimeValue);
                                    }
                                    else
                                    {
                                        // Values that are neither DateTime nor decimal are
                                        // compared through ToString(). Both sides are
                                        // upper-cased, so the match ignores case. A null property
                                        // value throws NullReferenceException at the first !.
                                        if (filterLogic == FilterCompositionLogicalOperator.And)
                                            eWhere = eWhere.And(f => property.GetValue(f)!.ToString()!.ToUpper().Equals(descriptor.Value.ToString()!.ToUpper()));
                                        else
                                            eWhere = eWhere.Or(f => property.GetValue(f)!.ToString()!.ToUpper().Equals(descriptor.Value.ToString()!.ToUpper()));
                                    }
                                    break;
                                case FilterOperator.IsLessThan:
                                    if (descriptor.MemberType == typeof(DateTime))
                                    {
                                        // Lifted < is false whenever either side is null. Rows
                                        // without a date never pass, and a null filter value lets
                                        // no row through.
                                        DateTime? dateTimeValue = descriptor.Value as DateTime?;
                                        if (filterLogic == FilterCompositionLogicalOperator.And)
                                            eWhere = eWhere.And(f => property.GetValue(f) as DateTime? < dateTimeValue);
                                        else
                                            eWhere = eWhere.Or(f => property.GetValue(f) as DateTime? < dateTimeValue);
                                    }
                                    else if (descriptor.MemberType == typeof(decimal))
                                    {
                                        // A null on either side gives false. With a filter of 100,
                                        // a row holding 99.99 passes and a row holding null does
                                        // not.
                                        decimal? decimalTimeValue = descriptor.Value as decimal?;
                                        if (filterLogic == FilterCompositionLogicalOperator.And)
                                            eWhere = eWhere.And(f => property.GetValue(f) as decimal? < decimalTimeValue);
                                        else
                                            eWhere = eWhere.Or(f => property.GetValue(f) as decimal? < decimalTimeValue);
                                    }
                                    else
                                    {
                                        // The ordinal comparison orders the upper-cased strings by
                                        // character code. That means "10" sorts before "9".
                                        if (filterLogic == FilterCompositionLogicalOperator.And)
                                            eWhere = eWhere.And(f => string.Compare(property.GetValue(f)!.ToString()!.ToUpper(), descriptor.Value.ToString()!.ToUpper(), StringComparison.Ordinal) < 0);
                                        else
                                            eWhere = eWhere.Or(f => string.Compare(property.GetValue(f)!.ToString()!.ToUpper(), descriptor.Value.ToString()!.ToUpper(), StringComparison.Ordinal) < 0);
                                    }
                                    break;
                                case FilterOperator.IsLessThanOrEqualTo:
                                    if (descriptor.MemberType == typeof(DateTime))
                                    {
                                        // Lifted <= is also false when both sides are null. Unlike
                                        // ==, it does not treat two nulls as equal.
                                        DateTime? dateTimeValue = descriptor.Value as DateTime?;
                                        if (filterLogic == FilterCompositionLogicalOperator.And)
                                            eWhere = eWhere.And(f => property.GetValue(f) as DateTime? <= dateTimeValue);
                                        else
                                            eWhere = eWhere.Or(f => property.GetValue(f) as DateTime? <= dateTimeValue);
                                    }
                                    else if (descriptor.MemberType == typeof(decimal))
                                    {
                                        // With a filter of 5, a row holding 5.00 passes because
                                        // decimal comparison ignores scale; a null value fails.
                                        decimal? decimalTimeValue = descriptor.Value as decimal?;
                                        if (filterLogic == FilterCompositionLogicalOperator.And)
                                            eWhere = eWhere.And(f => property.GetValue(f) as decimal? <= decimalTimeValue);
                                        else
                                            eWhere = eWhere.Or(f => property.GetValue(f) as decimal? <= decimalTimeValue);
                                    }
                                    else
                                    {
                                        // Equal text gives Compare 0 and passes. Because both
                                        // sides are upper-cased first, "abc" <= "ABC" holds.
                                        if (filterLogic == FilterCompositionLogicalOperator.And)
                                            eWhere = eWhere.And(f => string.Compare(property.GetValue(f)!.ToString()!.ToUpper(), descriptor.Value.ToString()!.ToUpper(), StringComparison.Ordinal) <= 0);
                                        else
                                            eWhere = eWhere.Or(f => string.Compare(property.GetValue(f)!.ToString()!.ToUpper(), descriptor.Value.ToString()!.ToUpper(), StringComparison.Ordinal) <= 0);
                                    }
                                    break;
                                case FilterOperator.IsNotEqualTo:
                                    if (descriptor.MemberType == typeof(DateTime))
                                    {
                                        // Lifted != is true when exactly one side is null. With a
                                        // set filter date, rows that have no date pass; with a
                                        // null filter value, every row that has a date passes.
                                        DateTime? dateTimeValue = descriptor.Value as DateTime?;
                                        if (filterLogic == FilterCompositionLogicalOperator.And)
                                            eWhere = eWhere.And(f => property.GetValue(f) as DateTime? != dateTimeValue);
                                        else
                                            eWhere = eWhere.Or(f => property.GetValue(f) as DateTime? != dateTimeValue);
                                    }
                                    else if (descriptor.MemberType == typeof(decimal))
                                    {
                                        // Same null rule as the DateTime case: with a filter of 0,
                                        // both a row holding 3 and a row holding null pass.
                                        decimal? decimalTimeValue = descriptor.Value as decimal?;
                                        if (filterLogic == FilterCompositionLogicalOperator.And)
                                            eWhere = eWhere.And(f => property.GetValue(f) as decimal? != decimalTimeValue);
                                        else
                                            eWhere = eWhere.Or(f => property.GetValue(f) as decimal? != decimalTimeValue);
                                    }
                                    else
                                    {
                                        // This is the negation of the string equality above, so it
                                        // also ignores case and needs a non-null property value.
                                        if (filterLogic == FilterCompositionLogicalOperator.And)
                                            eWhere = eWhere.And(f => !property.GetValue(f)!.ToString()!.ToUpper().Equals(descriptor.Value.ToString()!.ToUpper()));
                                        else
                                            eWhere = eWhere.Or(f => !property.GetValue(f)!.ToString()!.ToUpper().Equals(descriptor.Value.ToString()!.ToUpper()));
                                    }
                                    break;
                                case FilterOperator.IsGreaterThan:
                                    if (descriptor.MemberType == typeof(DateTime))
                                    {
                                        // Lifted > is false when either side is null, so rows
                                        // without a date never pass.
                                        DateTime? dateTimeValue = descriptor.Value as DateTime?;
                                        if (filterLogic == FilterCompositionLogicalOperator.And)
                                            eWhere = eWhere.And(f => property.GetValue(f) as DateTime? > dateTimeValue);
                                        else
                                            eWhere = eWhere.Or(f => property.GetValue(f) as DateTime? > dateTimeValue);
                                    }
                                    else if (descriptor.MemberType == typeof(decimal))
                                    {
                                        // With a filter of 10, a row holding 10.01 passes, while
                                        // rows holding 10 or null do not.
                                        decimal? decimalTimeValue = descriptor.Value as decimal?;
                                        if (filterLogic == FilterCompositionLogicalOperator.And)
                                            eWhere = eWhere.And(f => property.GetValue(f) as decimal? > decimalTimeValue);
                                        else
                                            eWhere = eWhere.Or(f => property.GetValue(f) as decimal? > decimalTimeValue);
                                    }
                                    else
                                    {
                                        // Greater-than uses the same ordinal comparison of
                                        // upper-cased text as the less-than cases.
                                        if (filterLogic == FilterCompositionLogicalOperator.And)
                                            eWhere = eWhere.And(f => (string.Compare(property.GetValue(f)!.ToString()!.ToUpper(), descriptor.Value.ToString()!.ToUpper(), StringComparison.Ordinal) > 0));
                                        else
                                            eWhere = eWhere.Or(f => (string.Compare(property.GetValue(f)!.ToString()!.ToUpper(), descriptor.Value.ToString()!.ToUpper(), StringComparison.Ordinal) > 0));
                                    }
                                    break;
                                case FilterOperator.IsGreaterThanOrEqualTo:
                                    if (descriptor.MemberType == typeof(DateTime))
                                    {
                                        // With filter date d, this keeps rows on or after d, down
                                        // to the tick. A null on either side fails.
                                        DateTime? dateTimeValue = descriptor.Value as DateTime?;
                                        if (filterLogic == FilterCompositionLogicalOperator.And)
                                            eWhere = eWhere.And(f => property.GetValue(f) as DateTime? >= dateTimeValue);
                                        else
                                            eWhere = eWhere.Or(f => property.GetValue(f) as DateTime? >= dateTimeValue);
                                    }
                                    else if (descriptor.MemberType == typeof(decimal))
                                    {
                                        // With a filter of 10, rows holding 10 or 10.00 pass and a
                                        // null value fails.
                                        decimal? decimalTimeValue = descriptor.Value as decimal?;
                                        if (filterLogic == FilterCompositionLogicalOperator.And)
                                            eWhere = eWhere.And(f => property.GetValue(f) as decimal? >= decimalTimeValue);
                                        else
                                            eWhere = eWhere.Or(f => property.GetValue(f) as decimal? >= decimalTimeValue);
                                    }
                                    else
                                    {
                                        // Equal upper-cased text passes. Otherwise the first
                                        // differing character code decides, so "b" >= "A" holds
                                        // because "B" (66) comes after "A" (65).
                                        if (filterLogic == FilterCompositionLogicalOperator.And)
                                            eWhere = eWhere.And(f => (string.Compare(property.GetValue(f)!.ToString()!.ToUpper(), descriptor.Value.ToString()!.ToUpper(), StringComparison.Ordinal) >= 0));
                                        else
                                            eWhere = eWhere.Or(f => (string.Compare(property.GetValue(f)!.ToString()!.ToUpper(), descriptor.Value.ToString()!.ToUpper(), StringComparison.Ordinal) >= 0));
                                    }
                                    break;
                                case FilterOperator.StartsWith:
                                    // Text operators ignore the member type and work on ToString,
                                    // so dates and numbers are matched by their formatted text.
                                    // StartsWith(string) compares using the current culture,
                                    // unlike the ordinal Contains below.
                                    if (filterLogic == FilterCompositionLogicalOperator.And)
                                        eWhere = eWhere.And(f => property.GetValue(f)!.ToString()!.ToUpper().StartsWith(descriptor.Value.ToString()!.ToUpper()));
                                    else
                                        eWhere = eWhere.Or(f => property.GetValue(f)!.ToString()!.ToUpper().StartsWith(descriptor.Value.ToString()!.ToUpper()));
                                    break;
                                // Contains(string) is ordinal, so both the stored and the filter
                                // text are upper-cased.
                                case FilterOperator.Contains:
                                    if (filterLogic == FilterCompositionLogicalOperator.And)
                                        eWhere = eWhere.And(f => property.GetValue(f)!.ToString()!.ToUpper().Contains(descriptor.Value.ToString()!.ToUpper()));
                                    else
                                        eWhere = eWhere.Or(f => property.GetValue(f)!.ToString()!.ToUpper().Contains(descriptor.Value.ToString()!.ToUpper()));
                                    break;
                                case FilterOperator.DoesNotContain:
                                    // Negation of Contains: a row passes when its upper-cased text
                                    // does not hold the filter text. For the filter "ab", "XABY"
                                    // fails and "XBAY" passes.
                                    if (filterLogic == FilterCompositionLogicalOperator.And)
                                        eWhere = eWhere.And(f => !property.GetValue(f)!.ToString()!.ToUpper().Contains(descriptor.Value.ToString()!.ToUpper()));
                                    else
                                        eWhere = eWhere.Or(f => !property.GetValue(f)!.ToString()!.ToUpper().Contains(descriptor.Value.ToString()!.ToUpper()));
                                    break;
                                case FilterOperator.EndsWith:
                                    // EndsWith(string) compares using the current culture, like
                                    // StartsWith, on the same upper-cased text.
                                    if (filterLogic == FilterCompositionLogicalOperator.And)
                                        eWhere = eWhere.And(f => property.GetValue(f)!.ToString()!.ToUpper().EndsWith(descriptor.Value.ToString()!.ToUpper()));
                                    else
                                        eWhere = eWhere.Or(f => property.GetValue(f)!.ToString()!.ToUpper().EndsWith(descriptor.Value.ToString()!.ToUpper()));
                                    break;
                                case FilterOperator.IsEmpty:
                                    // IsNullOrWhiteSpace is applied to the text of a non-null
                                    // value, so both "" and "   " count as empty. Upper-casing
                                    // does not change the result.
                                    if (filterLogic == FilterCompositionLogicalOperator.And)
                                        eWhere = eWhere.And(f => string.IsNullOrWhiteSpace(property.GetValue(f)!.ToString()!.ToUpper()));
                                    else
                                        eWhere = eWhere.Or(f => string.IsNullOrWhiteSpace(property.GetValue(f)!.ToString()!.ToUpper()));
                                    break;
                                case FilterOperator.IsNotEmpty:
                                    // Exact opposite of IsEmpty: "   " fails and " x " passes.
                                    if (filterLogic == FilterCompositionLogicalOperator.And)
                                        eWhere = eWhere.And(f => !string.IsNullOrWhiteSpace(property.GetValue(f)!.ToString()!.ToUpper()));
                                    else
                                        eWhere = eWhere.Or(f => !string.IsNullOrWhiteSpace(property.GetValue(f)!.ToString()!.ToUpper()));
                                    break;
                                case FilterOperator.IsNull:
                                    // Unlike the text operators, these test the raw boxed value,
                                    // so a null property value is compared instead of having
                                    // ToString called on it.
                                    if (filterLogic == FilterCompositionLogicalOperator.And)
                                        eWhere = eWhere.And(f => property.GetValue(f) == null);
                                    else
                                        eWhere = eWhere.Or(f => property.GetValue(f) == null);
                                    break;
                                case FilterOperator.IsNotNull:
                                    // A non-nullable value-type property always boxes to a
                                    // non-null object, so every row passes this test for such a
                                    // property.
                                    if (filterLogic == FilterCompositionLogicalOperator.And)
                                        eWhere = eWhere.And(f => property.GetValue(f) != null);
                                    else
                                        eWhere = eWhere.Or(f => property.GetValue(f) != null);
                                    break;
                                case FilterOperator.IsNullOrEmpty:
                                    // This uses IsNullOrEmpty rather than IsNullOrWhiteSpace, so
                                    // only text of length zero matches: "" passes and "   " fails.
                                    if (filterLogic == FilterCompositionLogicalOperator.And)
                                        eWhere = eWhere.And(f => string.IsNullOrEmpty(property.GetValue(f)!.ToString()!.ToUpper()));
                                    else
                                        eWhere = eWhere.Or(f => string.IsNullOrEmpty(property.GetValue(f)!.ToString()!.ToUpper()));
                                    break;
                                case FilterOperator.IsNotNullOrEmpty:
                                    // Opposite of IsNullOrEmpty: "   " passes here even though it
                                    // fails IsNotEmpty.
                                    if (filterLogic == FilterCompositionLogicalOperator.And)
                                        eWhere = eWhere.And(f => !string.IsNullOrEmpty(property.GetValue(f)!.ToString()!.ToUpper()));
                                    else
                                        eWhere = eWhere.Or(f => !string.IsNullOrEmpty(property.GetValue(f)!.ToString()!.ToUpper()));
                                    break;
                                // IsContainedIn is handled exactly like Contains: the property's
                                // upper-cased text must contain the upper-cased filter value.
                                case FilterOperator.IsContainedIn:
                                    if (filterLogic == FilterCompositionLogicalOperator.And)
                                        eWhere = eWhere.And(f => property.GetValue(f)!.ToString()!.ToUpper().Contains(descriptor.Value.ToString()!.ToUpper()));
                                    else
                                        eWhere = eWhere.Or(f => property.GetValue(f)!.ToString()!.ToUpper().Contains(descriptor.Value.ToString()!.ToUpper()));
                                    break;
                                default:
                                    // Any other operator adds an always-true condition joined with
                                    // Or, whatever the composite's operator, so it widens the
                                    // composite's match instead of narrowing it.
                                    eWhere = eWhere.Or(f => true);
                                    break;
                            }
                        }
                    }
                    // Compiles the composite's predicate to a delegate and applies it with LINQ to
                    // Objects. The lazy Where stacks on the earlier composites, so each composite
                    // further narrows the sequence.
                    displayedDocuments = displayedDocuments.Where(eWhere?.Compile()!).AsEnumerable();
                }
            }
			// Counts the filtered rows before paging, so Total reports all matches and not just
			// the page. This enumeration runs every compiled predicate on each source row, and
			// reading the page enumerates the sequence again.
			countFiltered = displayedDocuments.Count();
			// Page is one-based. For Page 3 and PageSize 20, Skip(40) and Take(20) yield rows 41
			// to 60 of the filtered sequence; a page past the end yields an empty sequence.
			var displayedData = displayedDocuments.Skip((args.Request.Page - 1) * args.Request.PageSize).Take(args.Request.PageSize);
			// The ordering comes after Skip and Take, so it sorts only the rows already chosen for
			// this page, and which rows land on a page follows the source order. args.Data
			// receives a deferred query.
			args.Data = displayedData.OrderByDescending(f => f.DocumentYear);
			// The count from before paging lets the pager work out the number of pages, for
			// example 45 matches at 20 per page make 3 pages.
			args.Total = countFiltered;
		}
	}
}
