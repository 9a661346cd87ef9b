/*
 * Checks that the item copy dialog's private OnPageRead filters its in-memory document list on the
 * customer name with no regard to case, for the Contains, StartsWith and IsEqualTo operators.
 */
using System.Reflection;
using miteRen.Common.DTOs;
using miteRen.Presentation.Client.Shared.Components.Register;
using Telerik.Blazor.Components;
using Telerik.DataSource;

namespace Shared.Tests;

public class ItemCopyDialogContentTests
{
    /// <summary>A text column's filter finds the documents whose stored text matches the typed text in any case.</summary>
    [Theory]
    [InlineData(FilterOperator.Contains, "novak")]
    [InlineData(FilterOperator.StartsWith, "Novak")]
    [InlineData(FilterOperator.IsEqualTo, "novak d.o.o.")]
    public void A_text_filter_finds_the_customer_whatever_the_case(FilterOperator filterOperator, string typed)
    {
        var content = new ItemCopyDialogContent { Documents = [new ItemCopyDocumentDto { DocumentCustomerName = "Novak d.o.o." }] };
        var request = new DataSourceRequest { Page = 1, PageSize = 20 };
        // MemberType marks the filtered member as a string, so the filter compares text.
        request.Filters.Add(new CompositeFilterDescriptor { FilterDescriptors = { new FilterDescriptor(nameof(ItemCopyDocumentDto.DocumentCustomerName), filterOperator, typed) { MemberType = typeof(string) } } });
        var args = new GridReadEventArgs(request);

        typeof(ItemCopyDialogContent).GetMethod("OnPageRead", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(content, [args]);

        // Total counts the documents the filter kept; 1 means the lower-case or mixed-case typed
        // text matched "Novak d.o.o.".
        Assert.Equal(1, args.Total);
    }
}
