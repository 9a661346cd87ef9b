/*
 * Renders the button that finishes or saves the delivery note held by the cascaded view model, and
 * runs the checks and steps behind a click. The button's label is chosen at render time from the
 * shared compound-edit flag, the document status and the compound item's price, and
 * RefreshButtonText re-renders it when those change. A click first checks the document within the
 * component and shows a message for the first problem it finds. It then shows a loader and either
 * validates advances through the mediator and finishes the note, for drafts, or saves it, for
 * other statuses. Outside compound edit, IsClicked keeps a second click from starting a new run
 * while one is still in progress.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.DTOs;
using miteRen.Common.Enumerations;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Core.Application.Client.Common;
using miteRen.Core.Application.Client.Features.RPC.LegalPerson.Queries;
using miteRen.Core.Domain.Client.Exceptions;
using miteRen.Presentation.Client.Model.Register.DeliveryNote;
using RegisterStateViewModel = miteRen.Presentation.Client.Model.Register.RegisterStateViewModel;
namespace miteRen.Presentation.Client.Shared.Components.Register.DeliveryNote;

public class IssueDeliveryNoteButton : ComponentBase
{
    /// <summary>
    /// Supplies the document, parameters, dialogs, mediator and navigation used by both rendering
    /// and OnClicked.
    /// </summary>
    [CascadingParameter] public RegisterDeliveryNoteViewModel ViewModel { get; set; } = null!;

    [Inject] private ClientLocalizer Loc { get; set; } = null!;

    [Parameter] public string Class { get; set; } = string.Empty;

    /// <summary>
    /// Set just before the loader work starts and cleared in the finally block; while it is set,
    /// the main branch of OnClicked stays closed unless compound edit is active.
    /// </summary>
    private bool IsClicked { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "FinishDeliveryNoteButtons");
        // IsCompoundEdit is static state on RegisterStateViewModel rather than part of the
        // cascaded view model, and it is read on each render.
        if (RegisterStateViewModel.IsCompoundEdit)
        {
            // Each branch gives its button its own sequence numbers (2–5, 10–13, 15–18), so
            // Blazor's diff treats a change of branch as a different button instead of patching
            // the old one.
            builder.OpenComponent<SPrimaryButton>(2);
            builder.AddComponentParameter(3, "Class", "FinishButton " + Class);
            builder.AddComponentParameter(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClicked));
            builder.AddAttribute(5, "ChildContent", (RenderFragment)RenderCompoundButtonText);
            builder.CloseComponent();
        }
        else if (ViewModel.Document.DocumentStatus.GetValueOrDefault() == DocumentStatus.Completed)
        {
            // Completed documents get the save label; OnClicked takes its non-draft path for them
            // and calls SaveDeliveryNote.
            builder.OpenComponent<SPrimaryButton>(10);
            builder.AddComponentParameter(11, "Class", "FinishButton " + Class);
            builder.AddComponentParameter(12, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClicked));
            builder.AddAttribute(13, "ChildContent", (RenderFragment)(childBuilder =>
            {
                // The null-coalescing keeps the rendered content non-null if the localizer returns
                // null.
                childBuilder.AddContent(14, Loc.GetDeliveryNotesSave() ?? "");
            }));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<SPrimaryButton>(15);
            builder.AddComponentParameter(16, "Class", "FinishButton " + Class);
            builder.AddComponentParameter(17, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClicked));
            builder.AddAttribute(18, "ChildContent", (RenderFragment)(childBuilder =>
            {
                childBuilder.AddContent(19, Loc.GetDeliveryNotesFinish() ?? "");
            }));
            builder.CloseComponent();
        }
        builder.CloseElement();
        builder.AddMarkupContent(20, "\r\n\r\n");
        // Emitted after the div on every render; the flex container and the full-width
        // FinishButton class make the button fill the space it is given.
        builder.AddMarkupContent(21, "<style>\r\n    .FinishDeliveryNoteButtons {\r\n        width: 100%;\r\n        height: 100%;\r\n        display: flex;\r\n    }\r\n\r\n    .FinishButton {\r\n        width: 100% !important;\r\n    }\r\n\r\n    .FinishDeliveryNoteButtons > :first-child {\r\n        margin-right: 5px;\r\n    }\r\n\r\n    .FinishDeliveryNoteButtons > *:not(:first-child) {\r\n        margin-right: 5px;\r\n    }\r\n</style>");
    }

    /// <summary>
    /// Chooses the compound label: plain text when compound mode is off (CompoundItemMode null or
    /// 0) or there is no compound item with sub-items; otherwise the text carries the item's value
    /// and the currency, for example a Value of 12.5 becomes "12.50".
    /// </summary>
    private void RenderCompoundButtonText(RenderTreeBuilder builder)
    {
        if ((ViewModel.ParameterLoader.CommonParameters?.CompoundItemMode ?? 0) == 0 ||
            ViewModel.CompoundItem == null ||
            !ViewModel.CompoundItem.SubItems.Any())
        {
            builder.OpenElement(6, "span");
            builder.AddContent(7, Loc.GetInvoicesInvoiceFinishCompound());
            builder.CloseElement();
            return;
        }

        builder.OpenElement(8, "span");
        builder.AddContent(9, Loc.GetInvoicesInvoiceFinishCompoundWithPrice(
            (ViewModel.CompoundItem?.Value ?? 0.00m).ToString("0.00"),
            ViewModel.Currency));
        builder.CloseElement();
    }

    /// <summary>
    /// Compound edit skips every document check, including IsClicked; otherwise every check must
    /// pass and IsClicked must be clear, and if not, the else branch names the first failing check.
    /// </summary>
    public async Task OnClicked()
    {
        if (ViewModel != null!)
        {
            // Advances pass only when their total does not exceed the document total, e.g. 80
            // against 100 passes while 120 against 100 fails. A payment method that is empty or
            // "0" counts as none, which is a failure only when PaymentMethodTypeMandatory is set.
            if ((!IsClicked &&
                ViewModel.Document.Items.Any() &&
                ViewModel.Document.LegalPerson != null &&
                !string.IsNullOrEmpty(ViewModel.Document.LegalPerson.Id) &&
                ((ViewModel.Document.HasAdvances && ViewModel.Document.TotalAdvances <= ViewModel.Document.TotalAmount) ||
                 (!ViewModel.Document.HasAdvances)) &&
                ((!string.IsNullOrEmpty(ViewModel.Document.PaymentMethodType) && !ViewModel.Document.PaymentMethodType.Equals("0")) || !(ViewModel.ParameterLoader.CommonParameters?.PaymentMethodTypeMandatory ?? false))) ||
                RegisterStateViewModel.IsCompoundEdit)
            {
                // In head mode 1 an order book is required; this check runs before the loader
                // opens, so returning here needs no cleanup.
                if ((ViewModel.ParameterLoader.CommonParameters?.DeliveryNoteHeadMode ?? 0) == 1)
                {
                    if (string.IsNullOrEmpty(ViewModel.Document.OrderBookId))
                    {
                        await ViewModel.DialogService.ShowMessageBox(ViewModel.CommonLoc.GetCommonTextError(),
                            Loc.GetDeliveryNotesDeliveryNoteOrderBookError());
                        return;
                    }
                }

                // The loader opens before IsClicked is set and before the try begins, and the
                // finally block undoes both on every exit from the try.
                var loaderDialog = ViewModel.DialogService.ShowLoader();
                IsClicked = true;
                try
                {

                // Drafts are finished; any other status is saved.
                if (ViewModel.Document.DocumentStatus == DocumentStatus.Draft)
                {
                    await InvokeAsync(async () =>
                    {
                        if (ViewModel.Document.HasAdvances && ViewModel.Document.LegalPerson != null)
                        {
                            // AllowRetailAdvances defaults to true when no common parameters are
                            // loaded, and the document's own advance list is passed for
                            // validation.
                            var advanceValidation = await ViewModel.Mediator.Send(new GetAdvanceValidationQuery()
                            {
                                Id = ViewModel.Document.LegalPerson.Id,
                                DeliveryNoteId = ViewModel.Document.Id,
                                AllowRetailAdvances = ViewModel.ParameterLoader.CommonParameters?.DeliveryNoteAllowRetailAdvances ?? true,
                                Advances = ViewModel.Document.Advances,
                            });

                            // A null result and one with Succeeded false both stop the finish; the
                            // query's ErrorLines are shown when present, otherwise a generic
                            // advances message. The loader is closed here and again in the finally
                            // block.
                            if (advanceValidation is not { Succeeded: true })
                            {
                                loaderDialog.Close();
                                await ViewModel.DialogService.ShowMessageBox(ViewModel.CommonLoc.GetCommonTextError(),
                                    advanceValidation?.ErrorLines ?? Loc.GetDeliveryNotesDeliveryNoteAdvancesValidationError());
                                return;
                            }
                        }

                        if (RegisterStateViewModel.IsCompoundEdit)
                        {
                            // In compound edit, finishing means returning to the ready-to-edit
                            // state; ShouldRerender is set on that state's container before
                            // GoToState, and RefreshRegisterState follows.
                            if (ViewModel.RegisterNavigationContainer != null!) ViewModel.RegisterNavigationContainer.RegisterNavigationReadyToEditDeliveryNoteState.ShouldRerender = true;
                            await ViewModel.GoToState(RegisterInvoiceState.RegisterNavigationReadyToEditDeliveryNoteState, true);
                            await ViewModel.RefreshRegisterState(null);
                        }
                        else
                        {
                            // Inventory is rechecked when checking on item add is enabled or the
                            // last check failed. A NoInternetAccessException is swallowed and the
                            // flow goes on as if inventory were fine; any other exception leaves
                            // through the finally block.
                            if ((ViewModel.ParameterLoader.CommonParameters?.InventoryCheckOnItemAdded ?? 0) != 0 ||
                                !ViewModel.InventoryOk)
                            {
                                try
                                {
                                    await ViewModel
                                        .CheckCurrentDocumentInventory();
                                    if (!ViewModel.InventoryOk)
                                    {
                                        return;
                                    }
                                }
                                catch (NoInternetAccessException)
                                {
                                    //Ignoring error on purpose since this is not critical
                                }
                            }

                            // Any line with quantity 0 blocks the finish with a message instead of
                            // calling FinishDeliveryNote.
                            if (ViewModel.Document.Items.Any(a => a.Quantity == 0))
                            {
                                await ViewModel.DialogService.ShowMessageBox(
                                    Loc.GetDeliveryNotesDeliveryNoteError(),
                                    Loc.GetDeliveryNotesDeliveryNoteQuantityZeroError());
                            }
                            else
                            {
                                await ViewModel.FinishDeliveryNote();
                            }

                            // The partner search is reset to an empty partner after either the
                            // finish or the zero-quantity message, but not after an inventory
                            // failure, which has already returned.
                            if (ViewModel.LegalPersonSearch != null) await ViewModel.LegalPersonSearch.SetPartner(new LegalPersonInfoDto(), false, true);
                        }
                    });
                }
                else
                {
                    await InvokeAsync(async () =>
                    {
                        // Non-drafts repeat the inventory and zero-quantity checks and then save
                        // rather than finish; the inventory step is skipped in compound edit. No
                        // advance validation query or partner reset happens on this path.
                        if (!RegisterStateViewModel.IsCompoundEdit &&
                            ((ViewModel.ParameterLoader.CommonParameters?.InventoryCheckOnItemAdded ?? 0) != 0 ||
                             !ViewModel.InventoryOk))
                        {
                            try
                            {
                                await ViewModel
                                    .CheckCurrentDocumentInventory();
                                if (!ViewModel.InventoryOk)
                                {
                                    return;
                                }
                            }
                            catch (NoInternetAccessException)
                            {
                                //Ignoring error on purpose since this is not critical
                            }
                        }

                        if (ViewModel.Document.Items.Any(a => a.Quantity == 0))
                        {
                            await ViewModel.DialogService.ShowMessageBox(Loc.GetDeliveryNotesDeliveryNoteError(),
                                Loc.GetDeliveryNotesDeliveryNoteQuantityZeroError());
                        }
                        else
                        {
                            await ViewModel.SaveDeliveryNote();
                        }
                    });
                }

                }
                finally
                {
                    // Runs whether the work inside InvokeAsync ran to its end, returned from
                    // within that delegate or threw. A return inside the delegate exits only the
                    // delegate, so the loader still closes here.
                    loaderDialog.Close();
                    IsClicked = false;
                }
            }
            else
            {
                // Reached when a check failed or IsClicked was still set. The checks run in order
                // and stop at the first message: no items, missing partner, missing mandatory
                // payment method, then advances above the total. If the document is valid and only
                // IsClicked blocked the click, nothing is shown.
                if (!ViewModel.Document.Items.Any())
                {
                    await ViewModel.DialogService.ShowMessageBox(Loc.GetDeliveryNotesDeliveryNoteError(),
                        Loc.GetDeliveryNotesDeliveryNoteNoItemsError());
                }
                else
                {
                    if (ViewModel.Document.LegalPerson == null || string.IsNullOrEmpty(ViewModel.Document.LegalPerson.Id))
                    {
                        await ViewModel.DialogService.ShowMessageBox(Loc.GetDeliveryNotesDeliveryNoteError(), Loc.GetDeliveryNotesDeliveryNoteLegalPersonError());
                    }
                    else
                    {
                        if (!ViewModel.Document.Items.Any())
                        {
                            if (ViewModel.Document.LegalPerson == null || string.IsNullOrEmpty(ViewModel.Document.LegalPerson.Id))
                            {
                                await ViewModel.DialogService.ShowMessageBox(Loc.GetDeliveryNotesDeliveryNoteError(),
                                    (MarkupString)(Loc
                                                       .GetDeliveryNotesDeliveryNoteNoItemsError() +
                                                   "<br />" +
                                                   Loc
                                                       .GetDeliveryNotesDeliveryNoteLegalPersonError()));
                                return;
                            }
                        }
                        if (string.IsNullOrEmpty(ViewModel.Document.PaymentMethodType) ||
                            ViewModel.Document.PaymentMethodType.Equals("0"))
                        {
                            if (ViewModel.ParameterLoader.CommonParameters?.PaymentMethodTypeMandatory ?? false)
                            {
                                await ViewModel.DialogService.ShowMessageBox(
                                    Loc.GetDeliveryNotesDeliveryNoteError(),
                                    Loc.GetDeliveryNotesDeliveryNotePaymentMethodError());
                                return;
                            }
                        }

                        if (ViewModel.Document.HasAdvances)
                        {
                            // No return is needed after this message because it is the last check.
                            if (ViewModel.Document.TotalAdvances > ViewModel.Document.TotalAmount)
                            {
                                await ViewModel.DialogService.ShowMessageBox(Loc.GetDeliveryNotesDeliveryNoteError(),
                                    Loc
                                        .GetDeliveryNotesDeliveryNoteAdvancesAmountError());
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// For re-rendering text on compound mode parameter changes so that it stays correct
    /// </summary>
    public Task RefreshButtonText() => InvokeAsync(StateHasChanged);
}
