/*
 * Code-behind for a Blazor component that shows a delivery note's advances in a Telerik grid,
 * reading the document from a cascading view model. A parent can rebind the grid, re-render it, or
 * call a JS scroll helper sized by row height and advance count before deleting a row.
 * ShowAdvances opens a dialog of the legal person's advances, passing those already used, and
 * hands a confirmed pick to the view model.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using miteRen.Common.DTOs;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Presentation.Client.Model.Register.DeliveryNote;
using miteRen.Presentation.Client.Shared.Components.LegalPerson;
using Telerik.Blazor.Components;

namespace miteRen.Presentation.Client.Shared.Components.Register.DeliveryNote;

public partial class DeliveryNoteAdvances
{
    [Parameter] public string Id { get; set; } = string.Empty;
    [Parameter] public int RowHeight { get; set; } = 50;
    [Parameter] public string Height { get; set; } = "100%";
    [CascadingParameter] public RegisterDeliveryNoteViewModel? ViewModel { get; set; }
    [Inject] private ISDialogService DialogService { get; set; } = null!;
    [Inject] private GeneratedLocalization.miteRen.Common.Localization.CommonLocalizer CommonLoc { get; set; } = null!;
    [Inject] private GeneratedLocalization.miteRen.Infrastructure.Client.ClientLocalizer Loc { get; set; } = null!;
    [Inject] private IJSRuntime JSRuntime { get; set; } = null!;

    [Parameter] public bool IsReadonly { get; set; }

    public TelerikGrid<AdvanceDto>? AdvanceGrid { get; set; }

    public async Task RefreshScrollBeforeDelete()
    {
        // The advance count is read when this runs, so calling it before removal gives the script
        // the pre-delete count.
        await JSRuntime.InvokeAsync<Task>("InvoiceItemsRefreshScrollBeforeDelete", Id, RowHeight, ViewModel.Document.Advances.Count);
    }

    public void Rebind()
    {
        AdvanceGrid?.Rebind();
    }

    public Task Refresh()
    {
        Rebind();
        // Going through InvokeAsync runs StateHasChanged on the renderer's context, so Refresh can
        // be awaited from outside a UI event.
        return InvokeAsync(StateHasChanged);
    }

    private async Task ShowAdvances()
    {
        if (ViewModel.Document.LegalPerson != null && !string.IsNullOrEmpty(ViewModel.Document.LegalPerson.Id))
        {
            var res = await DialogService.Show<LegalPersonAdvances>(Loc.GetLegalPersonsAdvancesTitle(), p =>
            {
                p.Add("LegalPerson", ViewModel!.Document.LegalPerson);
                p.Add("UsedAdvances", ViewModel!.Document.Advances);
            }, o => o.AddConfirmCancelButton(c => c.Name = CommonLoc.GetButtonsbtnConfirm(), c => c.Name = CommonLoc.GetCommonTextClose(), false)).Result;

            if (res is { Cancelled: false })
            {
                // An advance is added only when the dialog was confirmed with the submit button
                // and returned data; that data is cast to AdvanceDto.
                if (res.BtnId?.Submit == true)
                    if (res.Data is not null)
                        await ViewModel.AddSelectedAdvanceRequest((AdvanceDto)res.Data);
            }
        }
        else
        {
            await DialogService.ShowMessageBox(CommonLoc.GetCommonTextError(),
                Loc.GetDeliveryNotesDeliveryNoteLegalPersonError(), "OK");
        }
    }
}
