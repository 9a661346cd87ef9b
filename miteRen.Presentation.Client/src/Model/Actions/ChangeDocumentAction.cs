/*
 * Switches the register between invoice mode and delivery-note mode. OnBeforeExecute allows the
 * action only while the register is in one of those two states. OnExecute then runs the base
 * action and moves to the other state, asking it to load an empty draft.
 */
using miteRen.Common.Interfaces.Actions;
using miteRen.Common.Models.Actions;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Model.Register.DeliveryNote;
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Presentation.Client.Shared.Components;
using miteRen.Common.Extensions;
using miteRen.Core.Application.Client.Common;
using miteRen.Core.Application.Client.Features.LegalPersons.Queries;
using MediatR;

namespace miteRen.Presentation.Client.Model.Actions;

public class ChangeDocumentAction(IPosAction action) : PosAction(action)
{
  public override async Task<bool> OnBeforeExecute(object context)
  {
    if (RegisterStateViewModel.IsInvoiceState || RegisterStateViewModel.IsDeliveryNoteState)
    {
      return true;
    }

    await Task.CompletedTask;
    return false;
  }

  public override async Task OnExecute(object context)
  {
    await base.OnExecute(context);
    if (context is RegisterInvoiceViewModel registerInvoiceViewModel)
    {
      // Switching to delivery notes requires the AllowDeliveryNotes common parameter. When the
      // parameters are missing or the flag is off, the action does nothing more.
      if (registerInvoiceViewModel.ParameterLoader.CommonParameters?.AllowDeliveryNotes ?? false)
      {
        await registerInvoiceViewModel.GoToState(RegisterInvoiceState.DeliveryNote, true, new() { ["LoadEmptyDraft"] = true });
      }
      return;
    }

    if (context is RegisterDeliveryNoteViewModel registerDeliveryNoteViewModel)
    {
      // The switch back to invoices has no such check.
      await registerDeliveryNoteViewModel.GoToState(RegisterInvoiceState.Invoice, true, new() { ["LoadEmptyDraft"] = true });
    }
  }
}
