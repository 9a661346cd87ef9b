/*
 * Lists a document's print copies from the cascaded view model, highest copy number first, and
 * reports the user's choice to the parent. The local collection is filled on initialization and
 * rebuilt through RefreshGrid after the view model's copies change. Each selection sends the
 * chosen copy with the current list count.
 */
using Microsoft.AspNetCore.Components;
using miteRen.Common.DTOs.Document;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Presentation.Client.Model.Register;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public partial class DocumentPrintCopiesPreview<T, TItem, H> : ComponentBase, IDisposable where T : DocumentHeadDto where TItem : DocumentItemDto where H : RegisterHeaderViewModel<T>
{

    [CascadingParameter] public RegisterBaseViewModel<T, TItem, H> ViewModel { get; set; } = default!;

    [Parameter] public EventCallback<(DocumentPrintCopyDto Copy, int CopiesCount)> SelectedPrintCopyChanged { get; set; }

    [Inject] private ClientLocalizer Loc { get; set; } = default!;

    [Parameter] public string LeftRightBorderWidth { get; set; } = "5px";
    [Parameter] public bool ShowDescription { get; set; } = true;


    private ObservableCollection<DocumentPrintCopyDto> PrintCopies { get; set; } = [];
    private DocumentPrintCopyDto SelectedPrintCopy { get; set; } = default!;


    protected async Task OnSelectedPrintCopyChanged(IEnumerable<DocumentPrintCopyDto> selected)
    {
        // Only the first selected item is kept; an empty selection leaves the default value.
        SelectedPrintCopy = selected.FirstOrDefault()!;

        await SelectedPrintCopyChanged.InvokeAsync((SelectedPrintCopy, PrintCopies.Count));

    }

    protected override void OnInitialized()
    {
        base.OnInitialized();
        RefreshDocumentPrintCopies();
    }

    protected void RefreshDocumentPrintCopies()
    {
        // Clearing first stops repeated refreshes from duplicating entries while keeping the same
        // collection instance.
        PrintCopies.Clear();

        foreach (var dpc in ViewModel.Document.PrintCopies.OrderByDescending(o => o.CopyNumber))
        {
            // Null entries are skipped, so the count sent with a selection includes only non-null
            // copies.
            if (dpc is not null)
                PrintCopies.Add(dpc);
        }
    }

    void IDisposable.Dispose()
    {
    }

    public void RefreshGrid()
    {
        RefreshDocumentPrintCopies();
    }
}
