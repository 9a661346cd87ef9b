/*
 * Drives the item-copy dialog's steps. The user first picks a document type, then a source
 * document, and the component then loads that document's items. Each selection calls
 * ViewModel.Next() to advance the dialog, and a failed item load calls ViewModel.Back() to return
 * to the previous step. The host dialog reads the chosen document through GetComponentData and
 * checks IsValid, both of which depend only on SelectedDocument.
 */
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using MediatR;
using Microsoft.AspNetCore.Components;
using miteRen.Common;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;
using miteRen.Common.Models;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Core.Application.Client.Features.Invoice.DTOs;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Commands;
using miteRen.Core.Application.Client.Features.RPC.Invoices.Queries;
using miteRen.Presentation.Client.Model.Register;
using Telerik.Blazor.Components;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public partial class ItemCopyDialogContentPortrait : ComponentBase, IComponentDataProvider, IComponentDataValidator
{
    [Parameter, EditorRequired] public SDialogUIState ViewModel { get; set; } = null!;
    [Parameter, EditorRequired] public RegisterInvoice Invoice { get; set; } = null!;
    [Parameter] public LegalPersonDto? LegalPerson { get; set; }
    [Parameter, EditorRequired] public List<ItemCopyDocumentTypeDto> DocumentTypes { get; set; } = new();
    [Parameter] public List<ConnectedDocumentDto> UsedDocuments { get; set; } = new();
    [Parameter] public string Currency { get; set; } = string.Empty;

    /// <summary>
    /// Holds the enum's default value until OnDocumentTypeSelected accepts a type.
    /// </summary>
    private ItemCopyDocumentType SelectedDocumentType { get; set; }
    /// <summary>
    /// Null when the selected type has no matching entry in DocumentTypes.
    /// </summary>
    private ItemCopyDocumentTypeDto? SelectedDocumentTypeItem =>
        DocumentTypes.FirstOrDefault(item => item.DocumentType == SelectedDocumentType);

    private ItemCopyDocumentDto? SelectedDocument { get; set; }

    private List<InvoiceItemDto> SelectedDocumentItems { get; set; } = new();

    private bool IsLoadingDocumentItems { get; set; }

    [Inject] private FlexibleDialogService FlexibleDialogService { get; set; } = null!;
    [Inject] private CommonLocalizer CommonLoc { get; set; } = null!;
    [Inject] private ClientLocalizer Loc { get; set; } = null!;
    [Inject] private IMediator Mediator { get; set; } = null!;

    private async Task OnDocumentTypeSelected(ItemCopyDocumentType documentType)
    {
        // A type not offered in DocumentTypes is ignored, so no command is sent and the dialog
        // does not advance.
        if (DocumentTypes.All(item => item.DocumentType != documentType))
            return;

        SelectedDocumentType = documentType;
        // The command is awaited before the dialog moves to the next step.
        await Mediator.Send(new SetItemCopyDocumentTypeCommand { DocumentType = documentType });
        ViewModel.Next();
        await InvokeAsync(StateHasChanged);
    }

    private async Task OnDocumentSelected(ItemCopyDocumentDto document)
    {
        SelectedDocument = document;
        // A fresh list keeps the previously chosen document's items from showing while the new
        // ones load.
        SelectedDocumentItems = new();
        IsLoadingDocumentItems = true;

        // Advancing and re-rendering before the query lets the next step show its loading state
        // during the fetch.
        ViewModel.Next();
        await InvokeAsync(StateHasChanged);

        try
        {
            var result = await Mediator.Send(new GetItemCopyDocumentItemsQuery { Document = document });
            if (result?.Data is not null)
            {
                // Items arrive as an async stream and are appended one at a time.
                await foreach (var item in result.Data)
                    SelectedDocumentItems.Add(item);
            }
        }
        catch (Exception ex)
        {
            // On failure the dialog returns to the previous step, and the exception message is
            // shown in a message box.
            ViewModel.Back();
            await InvokeAsync(StateHasChanged);
            await FlexibleDialogService.ShowMessageBox(
                CommonLoc.GetCommonTextError(),
                ex.Message,
                "OK");
        }
        finally
        {
            // Runs on both success and failure, so the loading indicator is always cleared.
            IsLoadingDocumentItems = false;
            await InvokeAsync(StateHasChanged);
        }
    }

    public Task<object?> GetComponentData()
    {
        return Task.FromResult<object?>(SelectedDocument);
    }

    public Task<bool> IsValid()
    {
        // Validity depends only on a document having been chosen, not on whether its items loaded.
        return Task.FromResult(SelectedDocument is not null);
    }
}
