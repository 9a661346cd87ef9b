using Microsoft.AspNetCore.Components;

using miteRen.Common.Enumerations;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Core.Application.Client.Features.DeliveryNote.Commands;
using miteRen.Core.Application.Client.Features.DeliveryNote.Queries;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Presentation.Client.Model.DeliveryNote;
using miteRen.Presentation.Client.Shared.Components.Register;

namespace miteRen.Presentation.Client.Model.Register.DeliveryNote;

public partial class RegisterDeliveryNoteViewModel : RegisterBaseItemViewModel<RegisterDeliveryNote, RegisterDeliveryNoteItem, RegisterHeaderDeliveryNoteViewModel>, IDraftDocumentService<RegisterDeliveryNote, RegisterDeliveryNoteItem>
{
#if REPEAT_BUILT_FROM_RegisterDeliveryNoteViewModel // other version, written against another model (RegisterDocumentItemPrimary, Document.TransactionTypes/SetTransactionType, CalculationService, SyncWithCentralSystem, navigation header/footer/financial states: none exist); no caller uses OpenItemDialog or ChangeTransactionType; the build takes SyncDeliveryNotes from RegisterDeliveryNoteViewModel.IssueAndEdit.cs
    protected void OpenItemDialog(RegisterDeliveryNoteItem item, bool priceEditable, Func<RegisterDeliveryNoteItem, RegisterDeliveryNoteItem> onPriceSegmentChanged)
    {
        // The variable is declared before Show so the Submit callback below can capture it; the
        // callback reads it only when invoked, after Show has assigned it.
        ISDialogReference dialog = null;

        dialog = DialogService.Show<RegisterDocumentItemPrimary>(string.Empty, p =>
        {
            p.Add("MaxQuantity", 100000);
            // Price is editable only when the caller allows it, the item is not of type "V", and
            // the item has no sub-items or compound item mode is 0. A null item passes the type
            // and sub-item checks.
            p.Add("IsPriceEditable", priceEditable && item?.Type != "V" && (item?.SubItems.Any() != true || CommonParameters.CompoundItemMode == 0));

            // Serial and batch callbacks need an item to act on, so they are registered only when
            // editing an existing item.
            if (item != null)
            {
                p.Add(nameof(RegisterDocumentItemPrimaryViewModel.Item), item);
                p.Add(nameof(RegisterDocumentItemPrimaryViewModel.OnSerialClicked), EventCallback.Factory.Create(this, () => OpenSerialNumber(item)));
                p.Add(nameof(RegisterDocumentItemPrimaryViewModel.OnBatchClicked), EventCallback.Factory.Create(this, () => OpenBatchNumber(item)));
            }

            p.Add(nameof(RegisterDocumentItemPrimaryViewModel.ItemCheck), (ItemInventoryCheck)CommonParameters.InventoryCheckOnItemAdded);
            p.Add(nameof(RegisterDocumentItemPrimaryViewModel.PreventEditingWorkOrders), CommonParameters.PreventEditingWorkOrders);
            p.Add(nameof(RegisterDocumentItemPrimaryViewModel.PriceSegments), CodeTableCacheService.PriceSegments);
            p.Add(nameof(RegisterDocumentItemPrimaryViewModel.DefaultPriceSegment), CurrentPosDevice.DefaultPriceSegment);
            p.Add(nameof(RegisterDocumentItemPrimaryViewModel.AllowItemPriceSelection), CommonParameters.AllowItemPriceSelection);
            p.Add(nameof(RegisterDocumentItemPrimaryViewModel.OnPriceSegmentChanged), onPriceSegmentChanged);
            p.Add(nameof(RegisterDocumentItemPrimaryViewModel.ParameterLoader), ParameterLoader);
            if (Document.LegalPerson != null)
            {
                p.Add(nameof(RegisterDocumentItemPrimaryViewModel.LegalPerson), Document.LegalPerson);
            }
            p.Add(nameof(RegisterDocumentItemPrimaryViewModel.Currency), Currency);
            p.Add(nameof(RegisterDocumentItemPrimaryViewModel.DiscountCount), CommonParameters.DeliveryNoteDiscounts);
            p.Add(nameof(RegisterDocumentItemPrimaryViewModel.IsVATRateVisible), CommonParameters.AllowEnteringDeliveryNoteVATRates);
            p.Add(nameof(RegisterDocumentItemPrimaryViewModel.VATRates), CodeTableCacheService.VatItems.Values.ToList());
            p.Add(nameof(RegisterDocumentItemPrimaryViewModel.AllowTaxExempt), CommonParameters.AllowVATTaxExempt);
            p.Add(nameof(RegisterDocumentItemPrimaryViewModel.AllowReducedRate1), CommonParameters.AllowVATReducedRate1);
            p.Add(nameof(RegisterDocumentItemPrimaryViewModel.AllowReducedRate2), CommonParameters.AllowVATReducedRate2);
            // The transaction type is shown in the dialog only when the document is not Normal.
            p.Add(nameof(RegisterDocumentItemPrimaryViewModel.ShowTransactionType), Document.TransactionType != TransactionType.Normal);
            p.Add(nameof(RegisterDocumentItemPrimaryViewModel.AllowTaxExempt), CommonParameters.AllowVATTaxExempt);
            p.Add(nameof(RegisterDocumentItemPrimaryViewModel.AllowReducedRate1), CommonParameters.AllowVATReducedRate1);
            p.Add(nameof(RegisterDocumentItemPrimaryViewModel.AllowReducedRate2), CommonParameters.AllowVATReducedRate2);
            p.Add(nameof(RegisterDocumentItemPrimaryViewModel.Discount1Text), string.IsNullOrEmpty(CommonParameters.Discount1Name) ? Loc.GetInvoicesDiscountPercentage1() : CommonParameters.Discount1Name);
            p.Add(nameof(RegisterDocumentItemPrimaryViewModel.Discount2Text), string.IsNullOrEmpty(CommonParameters.Discount2Name) ? Loc.GetInvoicesDiscountPercentage2() : CommonParameters.Discount2Name);
            p.Add(nameof(RegisterDocumentItemPrimaryViewModel.Discount3Text), string.IsNullOrEmpty(CommonParameters.Discount3Name) ? Loc.GetInvoicesDiscountPercentage3() : CommonParameters.Discount3Name);
            p.Add(nameof(RegisterDocumentItemPrimaryViewModel.PriceCalculationWithVAT), Document.CalculateFromVAT);
            // With no item, serial number entry is shown whenever the module is enabled. An
            // existing item shows it unless its mode is Base.
            p.Add(nameof(RegisterDocumentItemPrimaryViewModel.IsSerialNumberVisible), (item == null || item.SerialNumberMode != SerialNumberMode.Base) && CommonParameters.SerialNumbersModule);
            // Same rule for batches. A null item shows batch entry when batches are enabled, and
            // an item shows it unless its mode is None.
            p.Add(nameof(RegisterDocumentItemPrimaryViewModel.IsBatchNumberVisible), (item == null || item.BatchNumberMode != BatchNumberMode.None) && CommonParameters.EnableBatch);
            p.Add(nameof(RegisterDocumentItemPrimaryViewModel.Submit), EventCallback.Factory.Create(this, async () =>
            {
                // Guards against Submit firing before the dialog reference or its instance is
                // available, in which case nothing is submitted.
                if (dialog != null && dialog.DialogInstance != null)
                {
                    await dialog.DialogInstance.ExecuteSubmitButton();
                }
            }));
        });
    }

    protected void ChangeTransactionType(TransactionType newTransactionType)
    {
        // A type the document does not offer is ignored, leaving the document, its items and its
        // totals unchanged.
        var t = Document.TransactionTypes.FirstOrDefault(f => f.Id == newTransactionType);
        if (t == null)
        {
            return;
        }

        Document.AddPromptParameter(newTransactionType.GetDescription());
        // The header type is set before the items, because each item takes its setting from the
        // document.
        Document.SetTransactionType(newTransactionType, CommonParameters, CurrentPosDevice);

        Document.DeliveryNoteItems.ForEach(x => x.SetTransactionType(Document));

        // Totals are recalculated only after every item has its new type, so they reflect the
        // switch.
        CalculationService.Calculate(Document);

        // Refreshes are started without awaiting, so the method returns before the header, footer,
        // financial and item views finish redrawing.
        _ = RegisterNavigationContainer.RegisterNavigationDocumentHeaderState.RefreshInvalidated();
        _ = RegisterNavigationContainer.RegisterNavigationScrollableFooterState.RefreshInvalidated();
        _ = RegisterNavigationContainer.RegisterNavigationFinancialState.RefreshInvalidated();
        _ = RegisterNavigationContainer.RegisterNavigationDocumentItemState.RefreshInvalidated();

        Logger.LogInformation("Promijenjen TransactionType");
    }

    public void SyncDeliveryNotes(Func<Task> afterSync = null)
    {
        SyncWithCentralSystem(async (val, e) =>
        {
            UnsyncError = val;

            var response = await Mediator.Send(new GetTempDeliveryNotesQuery());
            // The pending count changes only on a successful query with data. Otherwise the
            // previous count stays.
            if (response != null && response.Succeeded && response.Data != null)
            {
                UnsynchronizedDeliveryNotes = response.Data.Count();
            }

            // Ako je trigger za automatsko ponovno slanje na server, onda ponovno pokreni proceduru.
            if (SynchronizationWrapper.Repeat)
            {
                // The flag is cleared before the new pass starts, so a single trigger causes
                // exactly one extra pass.
                SynchronizationWrapper.Repeat = false;
                // The new pass is not awaited, and the current pass still runs afterSync and the
                // refresh below.
                SyncDeliveryNotes(afterSync);
            }

            if (afterSync != null)
            {
                await afterSync();
            }

            // The rerender flag must be set before Refresh, or the ready-to-edit view may skip
            // redrawing.
            RegisterNavigationContainer?.RegisterNavigationReadyToEditDeliveryNoteState.ShouldRerender = true;
            await (RegisterNavigationContainer?.RegisterNavigationReadyToEditDeliveryNoteState.Refresh() ?? Task.CompletedTask);
        }, async cancellationToken =>
        {
            var cmd = new SynchronizationDeliveryNoteTriggerCommand();

            var response = await Mediator.Send(cmd, cancellationToken);
            // The error lines from the trigger command are returned to SyncWithCentralSystem.
            return response.ErrorLines;
        });
    }
#endif
}
