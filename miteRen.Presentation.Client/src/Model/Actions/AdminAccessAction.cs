/*
 * Guards entry to the admin panel with an authorization dialog and then navigates there.
 * OnBeforeExecute shows the dialog and lets the action go on only when it is confirmed and returns
 * true. OnExecute runs the base action and then navigates from an invoice or delivery-note
 * register view model.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Common.Interfaces.Actions;
using miteRen.Common.Models.Actions;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Model.Register.DeliveryNote;
using miteRen.Presentation.Client.Shared.Components;

namespace miteRen.Presentation.Client.Model.Actions;

public class AdminAccessAction(IPosAction action) : PosAction(action)
{
  public override async Task<bool> OnBeforeExecute(object context)
  {
    var viewModel = (RegisterStateViewModel)context;
    var result = await (viewModel.DialogService
    .Show<AdminModeAuthorizationDialogContent>(viewModel.Loc.GetAdminPanelDialogTitle(),
    param => { },
    opt =>
    {
      opt.EnterConfirms = true;
      // Enter acts as confirm, but the result must still pass the Data check below.
      opt.AddConfirmCancelButton(null,null,false);
      opt.Width = "350px";
    })).Result;

    // A closed or cancelled dialog gives a null result or another button id, and either one blocks
    // execution. Data must be exactly boolean true.
    return result?.BtnId?.ButtonId == SDialogButtonId.ConfirmButton && result.Data is true;
  }

  public override async Task OnExecute(object context)
  {
    await base.OnExecute(context);
    if (context is RegisterInvoiceViewModel registerInvoiceViewModel)
    {
        registerInvoiceViewModel.NavigationManager.NavigateTo("/serviceModlue", false, false);
        return;
    }

    if (context is RegisterDeliveryNoteViewModel registerDeliveryNoteViewModel)
    {
        registerDeliveryNoteViewModel.NavigationManager.NavigateTo("/serviceModlue", false, false);
    }
  }
}
