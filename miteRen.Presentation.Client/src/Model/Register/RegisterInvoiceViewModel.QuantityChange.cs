using Microsoft.AspNetCore.Components;
using miteRen.Common;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.DTOs.Register;
using miteRen.Common.Enumerations;
using miteRen.Common.Helpers;
using miteRen.Common.Models;
using miteRen.Common.UI.Helpers;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Core.Application.Client.Features.Invoice.Commands;
using miteRen.Core.Application.Client.Features.Invoice.Queries;
using miteRen.Core.Application.Client.Features.Register.Commands;
using miteRen.Core.Application.Client.Features.Register.Queries;
using miteRen.Infrastructure.Client.Services.Invoice;
using miteRen.Presentation.Client.Shared.Components.Register;

namespace miteRen.Presentation.Client.Model.Register;

public partial class RegisterInvoiceViewModel : RegisterBaseItemViewModel<RegisterInvoice, RegisterInvoiceItem, RegisterInvoiceHeaderViewModel>, IDraftDocumentService<RegisterInvoice, RegisterInvoiceItem>
{
#if REPEAT_BUILT_FROM_RegisterInvoiceViewModel // repeat: the build takes these members from RegisterInvoiceViewModel.cs
  private CommonParamModel CommonParameters { get; }
#endif

#if REPEAT_BUILT_FROM_RegisterInvoiceViewModel // repeat: the build takes these members from RegisterInvoiceViewModel.cs
  public InvoiceRecalculationService InvoiceRecalculationService { get; init; } = null!;
#endif

#if REPEAT_BUILT_FROM_RegisterInvoiceViewModel // repeat: the build takes these members from RegisterInvoiceViewModel.cs
  public IDocumentCalculationService<InvoiceItemDto> InvoiceCalculationService { get; init; } = null!;
#endif

#if REPEAT_BUILT_FROM_RegisterInvoiceViewModel // repeat: the build takes these members from RegisterInvoiceViewModel.cs
  public override RegisterHeader<RegisterInvoice, RegisterInvoiceItem, RegisterInvoiceHeaderViewModel> RegisterHeader { get; set; } = null!;
#endif

  public override async Task ChangeQuantity(RegisterInvoiceItem item, decimal delta)
  {
    if (item.ConnectedDocumentType == ItemCopyDocumentType.WorkOrder)
    {
      if (ParameterLoader.CommonParameters?.PreventEditingWorkOrders ?? false)
      {
        await DialogService.ShowMessageBox(Loc.GetInvoicesWorkOrderNoNumber(), Loc.GetInvoicesChangeWorkOrder());

        // Every early return still writes the draft, so the stored draft matches the item as it
        // stands after the refusal.
        await UpdateDraftDocument(Document).ConfigureAwait(false);

        return;
      }
    }

    // Checks the resulting quantity, so an item with a serial number can only end at 1 or -1; for
    // example 1 plus a delta of 1 gives 2 and is refused.
    if (!string.IsNullOrEmpty(item.SerialNumber) && item.Quantity + delta != 1 && item.Quantity + delta != -1) // za serisko stevilko je lahko le kolicina +1 -1
    {
      await DialogService.ShowMessageBox(Loc.GetSerialNumberErrorTitle(), Loc.GetSerialNumberQuantityError());

      await UpdateDraftDocument(Document).ConfigureAwait(false);

      return;
    }

    if (item.ConnectedDocumentType == ItemCopyDocumentType.ConsignmentNote)
    {
      await DialogService.ShowMessageBox(Loc.GetInvoicesConsignmentNote(), Loc.GetInvoicesChangeConsignmentNote());

      await UpdateDraftDocument(Document).ConfigureAwait(false);

      return;
    }

    // Captured before any change so the sub-item ratio below uses the old parent quantity; a null
    // quantity counts as 0.
    decimal itemQuantity = item.Quantity ?? 0;

    if (itemQuantity + delta > MaxQuantity)
    {
      await DialogService.ShowMessageBox(Loc.GetExceptionQuantityError(), Loc.GetExceptionQuantityErrorMessage(MaxQuantity));

      await UpdateDraftDocument(Document).ConfigureAwait(false);

      return;
    }
    
    // In compound edit the item is a sub-item of CompoundItem; the quantity is changed on that
    // sub-item and copied back, so both hold the same value.
    if (RegisterStateViewModel.IsCompoundEdit && CompoundItem != null)
    {
      var subItem = CompoundItem.SubItems.FirstOrDefault(f => f.Id.Equals(item.Id));

      if (subItem != null)
      {
        subItem.Quantity += delta;
        item.Quantity = subItem.Quantity ?? 0;
        
        InvoiceCalculationService.CalculateDocumentItem(subItem, true, ParameterLoader.CompoundItemMode);
      }
    }
    else
    {
      item.Quantity += delta;
    }

    InvoiceCalculationService.CalculateDocumentItem(item, true, ParameterLoader.CompoundItemMode);

    var subItemQuantities = item.SubItems.Select(s => s.Quantity).ToList();

    foreach (var subItem in item.SubItems)
    {
      // The ratio is taken against the quantity before the change, so sub-items keep their
      // proportion: parent 2 to 3 with a sub-item at 4 gives ratio 2 and the sub-item becomes 6. A
      // zero parent quantity gives ratio 0, leaving sub-items unchanged.
      decimal ratio = itemQuantity == 0 ? 0 : (subItem.Quantity ?? 0) / itemQuantity;
      subItem.Quantity += delta * ratio;
      
      InvoiceCalculationService.CalculateDocumentItem(subItem, true, ParameterLoader.CompoundItemMode);
    }

    // During a technical correction the change is kept locally and never sent with
    // UpdateInvoiceItemCommand.
    if (!RegisterStateViewModel.IsTechnicalCorrection)
    {
      var command = new UpdateInvoiceItemCommand
      {
        InvoiceItemDto = item,
      };

      var result = await Mediator.Send(command);

      if (result is not { Succeeded: true } || !result.Data)
      {
        // A failed save rolls back the parent quantity, the sub-items scaled above and the
        // compound sub-item.
        item.Quantity -= delta;

        InvoiceCalculationService.CalculateDocumentItem(item, true, ParameterLoader.CompoundItemMode);

        foreach (var (restoredSubItem, quantity) in item.SubItems.Zip(subItemQuantities))
        {
          restoredSubItem.Quantity = quantity;
          InvoiceCalculationService.CalculateDocumentItem(restoredSubItem, true, ParameterLoader.CompoundItemMode);
        }

        if (RegisterStateViewModel.IsCompoundEdit && CompoundItem != null)
        {
          var compoundSubItem = CompoundItem.SubItems.FirstOrDefault(f => f.Id.Equals(item.Id));

          if (compoundSubItem != null)
          {
            compoundSubItem.Quantity = item.Quantity;
            InvoiceCalculationService.CalculateDocumentItem(compoundSubItem, true, ParameterLoader.CompoundItemMode);
          }
        }
        
        // A null result gives empty error lines rather than a null reference here.
        throw new UserFriendlyException(result?.ErrorLines ?? string.Empty, Loc.GetExceptionCannotChangeItemQuantitiy());
      }
    }

    await CheckItemInventory(item);

    // QuantityWarned stops the stock dialog from showing again on later changes to the same item;
    // zero and negative quantities are never warned about.
    if (!item.QuantityWarned && item.Quantity > 0)
    {
      if (item.QuantityOk == ItemInventoryCheck.Prevent)
      {
        await DialogService.ShowMessageBox(Loc.GetInvoicesInvoiceInventoryMessageTitle(), new MarkupString(Loc.GetInvoicesInvoiceInventoryMessageItemPrevent("(" + item.ItemCode + ")" + item.Name, (item.Quantity ?? 0).ToString($"n{ParameterLoader.CommonParameters?.QuantityNumberOfDecimals ?? 2}"), (item.Inventory ?? 0).ToString($"n{ParameterLoader.CommonParameters?.QuantityNumberOfDecimals ?? 2}"))), "OK", null, null, o =>
        {
          o.PreventSubmit = true;
        }, o =>
        {
          o.Submit = true;
          o.PreventSubmit = false;
        }, null, null, o =>
        {
          o.EnterConfirms = true;
        });

        item.QuantityWarned = true;
      }
      else if (item.QuantityOk == ItemInventoryCheck.Warn)
      {
        await DialogService.ShowMessageBox(Loc.GetInvoicesInvoiceInventoryMessageTitle(), new MarkupString(Loc.GetInvoicesInvoiceInventoryMessageItemWarn("(" + item.ItemCode + ")" + item.Name, (item.Quantity ?? 0).ToString($"n{ParameterLoader.CommonParameters?.QuantityNumberOfDecimals ?? 2}"), (item.Inventory ?? 0).ToString($"n{ParameterLoader.CommonParameters?.QuantityNumberOfDecimals ?? 2}"))), "OK", null, null, o =>
        {
          o.PreventSubmit = true;
        }, o =>
        {
          o.Submit = true;
          o.PreventSubmit = false;
        }, null, null, o =>
        {
          o.EnterConfirms = true;
        });

        item.QuantityWarned = true;
      }
    }

    // Runs after the item itself is saved and checked, so the invoice totals include the new
    // quantity.
    await InvoiceRecalculationService.RequestRecalculation(token => RecalculateAllInvoiceItems(Document, token));

    OnDocumentItemChanged?.Invoke(item, this);

    // The header may not be set yet, so a completed task is awaited in that case.
    await (RegisterHeader?.Refresh() ?? Task.CompletedTask);

    await UpdateDraftDocument(Document).ConfigureAwait(false);
  }

  public override async Task SetSerialNumber(RegisterInvoiceItem InvoiceItem, bool UpdateItem = false)
  {
    // Same rule as in ChangeQuantity: a serial number is only allowed on a quantity of 1 or -1.
    if (InvoiceItem.Quantity != 1 && InvoiceItem.Quantity != -1) //za serisko stevilko je lahko le kolicina +1 -1
    {
      await DialogService.ShowMessageBox(Loc.GetSerialNumberErrorTitle(), Loc.GetSerialNumberQuantityError());

      return;
    }

    // The item code is matched against the cached item Id; if no cached item matches, nothing
    // happens.
    var itemDto = CodeTableCacheService.Items.FirstOrDefault(f => f.Id.Equals(InvoiceItem.ItemCode));

    if (itemDto != null)
    {
      (var success, string response) = await PosDialogService.GetSerialNumberDialog(itemDto, ParameterLoader.CommonParameters?.SerialNumberControl ?? false, InvoiceItem.SerialNumber);

      if (success)
      {
        InvoiceItem.SerialNumber = response;

        // The item is sent only when the caller asks for it and not during a technical correction;
        // otherwise only the local value changes.
        if (UpdateItem && !RegisterStateViewModel.IsTechnicalCorrection)
        {
          var command = new UpdateInvoiceItemCommand
          {
            InvoiceItemDto = InvoiceItem,
          };

          var result = await Mediator.Send(command);

          // tle ni else - gre v osvezevanje
          if (result is not { Succeeded: true } || !result.Data)
          {
            OnDocumentItemChanged?.Invoke(InvoiceItem, this);
          }
        }
      }
    }
  }
}
