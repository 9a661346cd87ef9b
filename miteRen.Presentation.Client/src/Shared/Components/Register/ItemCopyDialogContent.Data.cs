/*
 * Lets the user pick a source document whose items can be copied into an invoice, and hands the
 * chosen document to the hosting dialog. In view-only mode it loads the documents already linked
 * from the invoice's items. Otherwise it queries documents of the selected type for the legal
 * person, removes those already used, and may preselect one. Loading, selection, type changes and
 * item previews all read and write the shared Documents and DocumentsToCopy state, which
 * GetComponentData reads. Connection failures set HasConnection and ConnectionError instead of
 * propagating.
 */
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Grpc.Core;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;
using miteRen.Common.Models;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Commands;
using miteRen.Core.Application.Client.Features.RPC.Invoices.Queries;
using miteRen.Core.Domain.Client.Exceptions;
using miteRen.Presentation.Client.Model.Register;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public partial class ItemCopyDialogContent : IComponentDataProvider, IComponentDataValidator
{
    private async Task LoadData()
    {
        try
        {
            if (ViewOnlyMode)
            {
                // Only items with a non-null, non-zero connected type count, and duplicates
                // collapse on number, year and type, so three items from one delivery note yield
                // one entry; a missing year becomes 0.
                var connectedDocs = Invoice.Items.Where(f => f.ConnectedDocumentType is not null and not 0)
                    .Select(s => new ConnectedDocumentDto
                    {
                        DocumentType = s.ConnectedDocumentType,
                        Number = s.ConnectedDocumentNumber,
                        Year = s.ConnectedDocumentYear.GetValueOrDefault()
                    })
                    .DistinctBy(f => new { f.Number, f.Year, f.DocumentType })
                    .ToList();
                var query = new GetConnectedDocumentsQuery
                {
                    ConnectedDocuments = connectedDocs
                };
                var result = await Mediator.Send(query);
                if (result.Succeeded && result.Data is not null)
                {
                    // Clearing before refilling keeps repeated loads from duplicating entries.
                    Documents.Clear();
                    await foreach (var item in result.Data)
                    {
                        Documents.Add(item);
                    }

                    if (Documents.Any())
                    {
                        // In view-only mode the first linked document is always preselected.
                        DocumentsToCopy = [Documents.First()];
                    }
                }
            }
            else
            {
                ShowLoader = true;
                var query = new GetItemCopyDocumentsQuery
                {
                    LegalPersonId = LegalPerson?.Id ?? "",
                    DocumentType = DocumentType
                };
                var result = await Mediator.Send(query);
                if (result.Succeeded && result.Data is not null)
                {
                    Documents.Clear();
                    await foreach (var item in result.Data)
                    {
                        Documents.Add(item);
                    }
                }

                // Drops documents already in UsedDocuments, matched through ConnectedDocumentDto
                // by type, number and year, with a missing year compared as 0.
                Documents = Documents.Where(f => !UsedDocuments.Contains(new ConnectedDocumentDto(f.DocumentType, f.DocumentNumber, f.DocumentYear.GetValueOrDefault()))).ToList();
                // Preselects the first remaining document only outside list mode; in list mode the
                // selection stays empty until the user picks one.
                DocumentsToCopy = !UseDocumentList && Documents.Count != 0 ? [Documents[0]] : [];
            }

            if (DocumentGrid is not null)
            {
                // The grid is rebound so it shows the replaced list.
                DocumentGrid.Rebind();
            }
        }
        catch (NoInternetAccessException em)
        {
            HasConnection = false;
            // The exception's own message is shown here, while RPC failures below get a localized
            // backend error instead.
            ConnectionError = em.Message;
        }
        catch (RpcException)
        {
            HasConnection = false;
            ConnectionError = loc.GetExceptionBackendError();
        }
        finally
        {
            // Runs on both branches, though only the editable branch turns the loader on.
            ShowLoader = false;
        }
    }

    public async Task<object?> GetComponentData()
    {
        // Only the first selected document is returned, or null when nothing is selected.
        return await Task.FromResult(DocumentsToCopy.FirstOrDefault());
    }

    public async Task<bool> IsValid()
    {
        // Re-renders before reading IsOk so the returned flag reflects current state.
        await InvokeAsync(StateHasChanged);
        return IsOk;
    }

    private async Task OnSelected(IEnumerable<ItemCopyDocumentDto> dtos)
    {
        DocumentsToCopy = dtos.ToList();
        // In list mode, a single selection is reported at once through OnDocumentSelected.
        if (UseDocumentList && DocumentsToCopy.Count == 1 && OnDocumentSelected.HasDelegate)
        {
            await OnDocumentSelected.InvokeAsync(DocumentsToCopy[0]);
        }
    }

    private async Task DocumentChanged(ItemCopyDocumentType type)
    {
        DocumentType = type;
        await LoadData();
        // Overrides the selection LoadData made: the first document is preselected here even in
        // list mode.
        ItemCopyDocumentDto? doc = Documents.FirstOrDefault();
        if (doc is not null)
        {
            DocumentsToCopy = new List<ItemCopyDocumentDto> { doc };
        }
        else
        {
            DocumentsToCopy = new List<ItemCopyDocumentDto>();
        }

        var setQuery = new SetItemCopyDocumentTypeCommand
        {
            DocumentType = type
        };
        // Not awaited, so the type is stored in the background and a failure there does not reach
        // this method.
        _ = Mediator.Send(setQuery);
    }

    private async Task ShowItems(ItemCopyDocumentDto doc)
    {
        string title = "";
        // The title depends on the current DocumentType and formats the document as number and
        // year joined by a dot; other types leave it empty.
        switch (DocumentType)
        {
            case ItemCopyDocumentType.ProformaInvoice:
                title = loc.GetInvoicesInvoiceItemCopyDocumentProformaItemsTitle($"{doc.DocumentNumber}.{doc.DocumentYear}");
                break;
            case ItemCopyDocumentType.CustomerOrder:
                title = loc.GetInvoicesInvoiceItemCopyDocumentCustomerOrderItemsTitle($"{doc.DocumentNumber}.{doc.DocumentYear}");
                break;
            case ItemCopyDocumentType.DeliveryNote:
                title = loc.GetInvoicesInvoiceItemCopyDocumentDeliveryNoteItemsTitle($"{doc.DocumentNumber}.{doc.DocumentYear}");
                break;
            case ItemCopyDocumentType.WorkOrder:
                title = loc.GetInvoicesInvoiceItemCopyDocumentWorkOrderItemsTitle($"{doc.DocumentNumber}.{doc.DocumentYear}");
                break;
            default:
                break;
        }
        try
        {
            var query = new GetItemCopyDocumentItemsQuery
            {
                Document = doc
            };
            var result = await Mediator.Send(query);
            List<InvoiceItemDto> items = [];
            // A missing result or data still opens the dialog, just with no items.
            if (result is not null && result.Data is not null)
            {
                await foreach (var item in result.Data)
                {
                    items.Add(item);
                }
            }
            dialogService.Show<ItemCopyItemsDialogContent>(title,
                           p =>
                           {
                               p.Add("Items", items);
                               p.Add("DocumentType", DocumentType);
                           },
                           o =>
                           {
               o.Width = "80vw";
               o.AddCancelButton(c => c.Text = commonLoc.GetCommonTextClose());
           }
        );
        }
        catch (Exception ex)
        {
            // Any failure while loading items is shown to the user as an error message box.
            await dialogService.ShowMessageBox(commonLoc.GetCommonTextError(), ex.Message);
        }
    }
}
