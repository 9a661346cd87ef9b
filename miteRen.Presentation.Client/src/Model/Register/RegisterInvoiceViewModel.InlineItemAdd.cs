/*
 * Adds items to the register invoice from inline selection, and keeps the invoice in step when its
 * legal person or description text changes. AddInlineSelectedItemRequest copies the chosen item
 * and checks items of type "V" and the wholesale advance item code. It then collects serial and
 * batch numbers through separate dialogs in landscape layout or one combined dialog in portrait
 * layout. It resolves price and discount from the pricelist service and the legal person's
 * discount, then hands the line to AddInvoiceItem and saves the draft. OnLegalPersonChanged
 * removes "V" lines and offers to apply or remove the legal person discount. The two Update
 * methods send mediator commands unless a technical correction is in progress.
 */
using System.Reactive;
using System.Reactive.Linq;
using DevExpress.XtraReports.UI;
using Microsoft.AspNetCore.Components;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.JSInterop;
using miteRen.Common;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Extensions;
using miteRen.Common.Models;
using miteRen.Common.Models.PosDeviceConfiguration;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Core.Application.Client.Features.Invoice.Commands;
using miteRen.Core.Application.Client.Services;
using miteRen.Presentation.Client.Enumerations;
using miteRen.Presentation.Client.Model.Invoice;
using miteRen.Presentation.Client.Services;
using miteRen.Presentation.Client.Services.Dialog;
using miteRen.Presentation.Client.Extensions;
using miteRen.Presentation.Client.Shared.Components.Invoice;
using miteRen.Presentation.Client.Shared.Components.Register;

namespace miteRen.Presentation.Client.Model.Register;

public partial class RegisterInvoiceViewModel
    : RegisterBaseItemViewModel<RegisterInvoice, RegisterInvoiceItem, RegisterInvoiceHeaderViewModel>,
        IDraftDocumentService<RegisterInvoice, RegisterInvoiceItem>
{
    /// <summary>
    /// Shows the quantity, price and discount entry dialog for one item and returns the edited
    /// model on confirm, or null on cancel or dismissal. Quantity starts at 1 and a missing price
    /// or discount starts at zero.
    /// </summary>
    public async Task<ItemSelectionEntryModel> PromptForItemSelectionEntry(
        ItemDto item,
        decimal? price,
        decimal? discount
    )
    {
        var quantity = 1;
        var currentPrice = price ?? decimal.Zero;
        // Type "A" and type "S" items follow their own price-manipulation parameter. Any other
        // type starts as editable.
        var priceEditable = item.Type switch
        {
            "A" => CommonParameters.AllowItemPriceManipulation,
            "S" => CommonParameters.AllowServicePriceManipulation,
            _ => true
        };

        // An editable item, or one priced at zero, is re-evaluated against its compound amount.
        // Example: type "A" with manipulation disallowed, price 0 and CompoundAmount 0 becomes
        // editable, so a price can still be typed. An editable item with a nonzero compound amount
        // outside Standard mode gets locked.
        if (priceEditable || currentPrice == decimal.Zero)
            priceEditable =
                item.CompoundAmount == decimal.Zero
                || CommonParameters.CompoundItemMode == CompoundItemMode.Standard;

        var entry = new ItemSelectionEntryModel
        {
            Quantity = quantity,
            Price = currentPrice,
            Discount = discount ?? decimal.Zero
        };

        var result = await DialogProxyService.Show<ItemSelectionEntryDialogContent>(
            Loc.Get("Dialogs.ItemSelectionEntry.Title"),
            parameters =>
            {
                parameters.Add("Value", entry);
                parameters.Add("ItemName", item.Name);
                parameters.Add("PriceEditable", priceEditable);
                // Price is mandatory only when zero-value items are disallowed and the same
                // compound condition that governs editability holds.
                parameters.Add(
                    "PriceRequired",
                    !CommonParameters.AllowItemsWithValue0 && (item.CompoundAmount == decimal.Zero || CommonParameters.CompoundItemMode == CompoundItemMode.Standard)
                );
                parameters.Add("PriceNumberOfDecimals", ParameterLoader.PriceNumberOfDecimals);
                parameters.Add("QuantityNumberOfDecimals", CommonParameters.QuantityNumberOfDecimals);
                // With the serial numbers module on, quantity is capped at one for an item that
                // needs a serial number or already carries one. Otherwise the view model's
                // MaxQuantity applies.
                parameters.Add(
                    "MaxQuantity",
                    CommonParameters.SerialNumbersModule
                    && (item.SerialNumberMode == SerialNumberMode.Mandatory || !string.IsNullOrEmpty(item.SerialNumber))
                        ? decimal.One
                        : MaxQuantity
                );
            },
            options =>
            {
                options.AddConfirmCancelButton();
                options.EnterConfirms = true;
            }
        );

        // The result's Data is cast with "as", so data of any other type also yields null.
        return result?.HasConfirmed == true ? result.Data as ItemSelectionEntryModel : null;
    }

    /// <summary>
    /// Forwards an already configured line to AddSelectedItemRequest, with no EAN.
    /// </summary>
    public Task AddConfiguredItemRequest(ItemDto item, RegisterInvoiceItem configuredItem)
    {
        return AddSelectedItemRequest(item: item, EAN: null, configuredItem: configuredItem);
    }

    /// <summary>
    /// Asks in one dialog for only the fields whose show flag is set, pre-filled with the current
    /// values. It returns the edited model on confirm, otherwise null.
    /// </summary>
    public async Task<SelectItemDetailsPortraitModel> PromptForPortraitItemDetails(
        ItemDto item,
        string serialNumber,
        decimal? price,
        string batchNumber,
        bool showSerialNumber,
        bool showPrice,
        bool showBatchNumber
    )
    {
        var details = new SelectItemDetailsPortraitModel
        {
            SerialNumber = serialNumber,
            Price = price,
            BatchNumber = batchNumber
        };

        var commonParameters = ParameterLoader.CommonParameters;

        var result = await DialogProxyService.Show<SelectItemDetailsPortraitDialogContent>(
            Loc.GetDialogsMissingItemDataTitle(),
            parameters =>
            {
                parameters.Add("Item", item);
                parameters.Add("Value", details);
                parameters.Add("ShowSerialNumber", showSerialNumber);
                parameters.Add("ShowPrice", showPrice);
                parameters.Add("ShowBatchNumber", showBatchNumber);
                // CommonParameters may be null here. In that case serial control is off, price is
                // not required (the "== false" test on a null value is false) and the maximum
                // serial length is 0.
                parameters.Add("SerialNumberControl", commonParameters?.SerialNumberControl ?? false);
                parameters.Add("PriceRequired", commonParameters?.AllowItemsWithValue0 == false);
                parameters.Add("MaxSerialNumberLength", commonParameters?.MaxSerialNumberLength ?? 0);
                parameters.Add("PriceNumberOfDecimals", ParameterLoader.PriceNumberOfDecimals);
            },
            options =>
            {
                options.AddConfirmCancelButton();
            }
        );

        return result?.HasConfirmed == true ? result.Data as SelectItemDetailsPortraitModel : null;
    }

    /// <summary>
    /// Entry point for inline item selection. Each check or dialog that fails or is cancelled
    /// returns without adding anything. Otherwise the price and discount are resolved, the line is
    /// added and the draft is saved.
    /// </summary>
    public async Task AddInlineSelectedItemRequest(ItemDto item, decimal quantity)
    {
        if (!AllowItemInsert)
            return;

        // Every assignment below goes to copiedItem, a new object, not to the passed item. The
        // preset discount test further down still reads the passed item.
        var copiedItem = new ItemDto();
        copiedItem.CopyPropertiesFrom(item);

        // A "V" item needs a legal person with a name. It is refused when the invoice already
        // holds a "V" line with a negative value. Otherwise the header is flagged as an advance
        // document.
        if (copiedItem.Type == "V")
        {
            if (Document.LegalPerson == null || string.IsNullOrEmpty(Document.LegalPerson.Name))
            {
                await PosDialogService.GetSaleWarningMessage(Loc.GetLegalPersonsAdvancesWarningsLegalPerson());
                return;
            }
            if (Document.Items.Where((w) => w.Type == "V" && w.Value < decimal.Zero).Any())
            {
                await PosDialogService.GetSaleWarningMessage(Loc.GetLegalPersonsAdvancesWarningsUsedAdvances());
                return;
            }
            HeaderViewModel.IsAdvanceDocument = true;
        }

        // The item configured as WholesaleAdvanceItemCode is never added inline; a warning is
        // shown instead.
        if (copiedItem.Id == CommonParameters.WholesaleAdvanceItemCode)
        {
            await PosDialogService.GetSaleWarningMessage(Loc.GetLegalPersonsAdvancesWarningsWholesaleItem());
            return;
        }

        // In portrait layout the two landscape dialogs below are skipped. Serial number, batch
        // number and price are gathered later in one dialog, after pricing has run.
        var isPortraitItemEntry = ScreenLayoutService.Mode == ScreenMode.Portrait;

        // Landscape asks for a serial number when the mode is above Optional and none is set yet.
        // Cancelling aborts the add.
        var serialNumberRequired =
            !isPortraitItemEntry
            && copiedItem.SerialNumberMode > SerialNumberMode.Optional
            && string.IsNullOrEmpty(copiedItem.SerialNumber);

        if (serialNumberRequired)
        {
            var (serialNumberConfirmed, serialNumber) = await PosDialogService.GetSerialNumberDialog(
                copiedItem,
                CommonParameters.SerialNumberControl
            );
            if (!serialNumberConfirmed)
                return;

            copiedItem.SerialNumber = serialNumber;
        }

        // Landscape asks for a batch number when the mode is above None and none is set. On cancel
        // the add continues without a batch only in Optional mode; any other mode aborts.
        var batchNumberRequired =
            !isPortraitItemEntry
            && copiedItem.BatchNumberMode > BatchNumberMode.None
            && string.IsNullOrEmpty(copiedItem.BatchNumber);

        if (batchNumberRequired)
        {
            var (batchNumberConfirmed, batchNumber) = await PosDialogService.GetBatchNumberDialog(
                copiedItem,
                copiedItem.BatchNumberMode
            );
            if (batchNumberConfirmed)
                copiedItem.BatchNumber = batchNumber;

            if (!batchNumberConfirmed && copiedItem.BatchNumberMode != BatchNumberMode.Optional)
                return;
        }

        // The one-entry item list carries the requested quantity and is shared by the discount
        // query and the price query.
        var legalPerson = Document.LegalPerson;
        var itemInfo = new List<ItemInfo>
        {
            new ItemInfo { ItemCode = copiedItem.Id, Quantity = quantity }
        };

        // A discount preset on the incoming item wins and is tagged InvoiceItem. The whole
        // pricelist and legal person branch is then skipped, so the price stays as copied.
        if (item.DiscountPercent != null)
        {
            copiedItem.DiscountPercent = item.DiscountPercent;
            copiedItem.ItemDiscountSource = ItemPriceSourceEnum.InvoiceItem;
        }
        else
        {
            // Takes only the first discount the code table returns for this item and legal person,
            // if there is one.
            var codeTableDiscount = PricelistService.GetDiscount(
                new GetDiscountQuery { Items = itemInfo, LegalPersonId = legalPerson?.Id }
            ).FirstOrDefault();

            if (codeTableDiscount != null)
                copiedItem.DiscountPercent = codeTableDiscount.Discount;

            // Price lookup uses the device's default price segment, the document's forced segment
            // and the loyalty card flag. Only the first returned value is used.
            var codeTablePriceInfo = PricelistService.GetPrices(
                new GetPriceInfoQuery
                {
                    Items = itemInfo,
                    LegalPersonId = legalPerson?.Id,
                    DefaultPricelistId = CurrentPosDevice.DefaultPriceSegment,
                    ForcedPricelistId = Document.PriceSegmentId,
                    EnableLoyaltyCardPriceList = legalPerson?.LoyalityCardValid ?? false
                }
            ).Values.FirstOrDefault();

            // A found price overrides the copied price. The discount comes from the price info
            // when ShouldApplyPriceInfoDiscount allows it. Otherwise it falls back to the item
            // default, but only if the code table found no discount. A found code table discount
            // set above is kept.
            if (codeTablePriceInfo != null)
            {
                copiedItem.Price = codeTablePriceInfo.SellingPrice;

                if (ShouldApplyPriceInfoDiscount(codeTableDiscount, codeTablePriceInfo))
                    copiedItem.DiscountPercent = codeTablePriceInfo.Discount ?? decimal.Zero;
                else if (codeTableDiscount?.DiscountFound != true)
                    copiedItem.DiscountPercent = copiedItem.DefaultDiscountPercent;
            }

            // The legal person's discount is considered only in ItemDiscount mode, with a nonzero
            // discount, and when HasPreferredDiscountFromCodeTable is false. The priority mode
            // then decides whether it replaces the current discount.
            if (CommonParameters.LegalPersonDiscountMode == (int)LegalPersonDiscountMode.ItemDiscount && Document.LegalPerson != null
                && Document.LegalPerson.Discount != decimal.Zero && !HasPreferredDiscountFromCodeTable(codeTableDiscount))
            {
                if (CommonParameters.LegalPersonDiscountPriorityMode == LegalPersonDiscountPriorityModeEnum.LegalPersonFirst
                    && codeTableDiscount?.DiscountFound != true
                    && codeTablePriceInfo?.HasDiscount != true)
                {
                    // LegalPersonFirst applies only when neither the code table nor the price info
                    // found a discount.
                    copiedItem.DiscountPercent = Document.LegalPerson.Discount;
                    copiedItem.ItemDiscountSource = ItemPriceSourceEnum.LegalPerson;
                }
                else if (CommonParameters.LegalPersonDiscountPriorityMode == LegalPersonDiscountPriorityModeEnum.LegalPersonAlwaysFirst)
                {
                    // LegalPersonAlwaysFirst replaces the discount whatever the other sources
                    // found.
                    copiedItem.DiscountPercent = Document.LegalPerson.Discount;
                    copiedItem.ItemDiscountSource = ItemPriceSourceEnum.LegalPerson;
                }
                else if (CommonParameters.LegalPersonDiscountPriorityMode == LegalPersonDiscountPriorityModeEnum.HigherFirst
                         && (Document.LegalPerson.Discount > copiedItem.DiscountPercent || codeTableDiscount?.DiscountFound != true))
                {
                    // HigherFirst example: a code table discount of 15% was found and the legal
                    // person has 10%, so 15% stays. With no code table discount but a 20%
                    // price-info discount, the 10% still replaces it, because the second condition
                    // is true.
                    copiedItem.DiscountPercent = Document.LegalPerson.Discount;
                    copiedItem.ItemDiscountSource = ItemPriceSourceEnum.LegalPerson;
                }
                else if (CommonParameters.LegalPersonDiscountPriorityMode == LegalPersonDiscountPriorityModeEnum.LowerFirst
                         && (Document.LegalPerson.Discount < copiedItem.DiscountPercent || codeTableDiscount?.DiscountFound != true))
                {
                    // LowerFirst mirrors HigherFirst. A found 5% stays against a legal person's
                    // 10%. An unfound code table discount lets the legal person's value through.
                    copiedItem.DiscountPercent = Document.LegalPerson.Discount;
                    copiedItem.ItemDiscountSource = ItemPriceSourceEnum.LegalPerson;
                }

            }
        }

        // portraitPrice stays null unless the portrait dialog asked for a price. Then
        // skipPricePrompt keeps AddInvoiceItem from asking for the price a second time.
        decimal? portraitPrice = null;
        var portraitPricePrompted = false;

        if (isPortraitItemEntry)
        {
            // Portrait asks for a serial number only in Mandatory mode, which is narrower than the
            // landscape test above Optional.
            var requiresPortraitSerialNumber =
                copiedItem.SerialNumberMode == SerialNumberMode.Mandatory
                && string.IsNullOrEmpty(copiedItem.SerialNumber);

            // Portrait asks for a batch number only for modes strictly between None and Optional,
            // so Optional batches are never asked for here.
            var requiresPortraitBatchNumber =
                copiedItem.BatchNumberMode is > BatchNumberMode.None and < BatchNumberMode.Optional
                && string.IsNullOrEmpty(copiedItem.BatchNumber);

            // A null price counts as zero. A zero price is asked for only under the same compound
            // condition used by the entry dialog.
            var requiresPortraitPrice =
                (copiedItem.Price ?? decimal.Zero) == decimal.Zero
                && (copiedItem.CompoundAmount == decimal.Zero || CommonParameters.CompoundItemMode == CompoundItemMode.Standard);

            if (requiresPortraitSerialNumber || requiresPortraitBatchNumber || requiresPortraitPrice)
            {
                var portraitDetails = await PromptForPortraitItemDetails(
                    copiedItem,
                    copiedItem.SerialNumber,
                    copiedItem.Price,
                    copiedItem.BatchNumber,
                    requiresPortraitSerialNumber,
                    requiresPortraitPrice,
                    requiresPortraitBatchNumber
                );

                if (portraitDetails == null)
                    return;

                // Serial and batch numbers are always taken back from the dialog model. Fields not
                // shown return their pre-filled values.
                copiedItem.SerialNumber = portraitDetails.SerialNumber;
                copiedItem.BatchNumber = portraitDetails.BatchNumber;

                if (requiresPortraitPrice)
                {
                    portraitPrice = portraitDetails.Price;
                    portraitPricePrompted = true;
                    copiedItem.Price = portraitDetails.Price;
                }
            }
        }

        // The draft is saved only after the line is in the document. The item list is then
        // scrolled to its start.
        await AddInvoiceItem(
            copiedItem,
            quantity: quantity,
            value: portraitPrice,
            skipPricePrompt: portraitPricePrompted
        );

        await UpdateDraftDocument(Document).ConfigureAwait(false);

        RegisterNavigationContainer?.RegisterNavigationReadyToEditState.InvoiceItemsRef?.ScrollToStart();
    }

    public async Task OnInvoiceItemsChangedDelayed()
    {
        // Signals the change stream before the customer display is updated.
        _changeRequests.OnNext(true);

        // The display shows the line with the highest ConsecutiveNr together with the invoice
        // summary total. An empty invoice shows the default view instead.
        if (Document.Items.Count != decimal.Zero)
        {
            // last invoice item added or changed
            DisplayService.Display.OnNext(
                new PosDisplayItem
                {
                    ItemDto = Document.Items.ToList().OrderBy(o => o.ConsecutiveNr).Last(),
                    TotalAmount = GetInvoiceSummary()
                }
            );
        }
        else
        {
            await DisplayService.ShowDefaultView();
        }
    }

    public override async Task<bool> OnLegalPersonChanged(LegalPersonSearchDto LegalPerson)
    {
        // Document.LegalPerson is rebuilt from the document, not from the parameter. Every "V"
        // line is then removed. ToList snapshots those lines, so removal does not change the
        // sequence being iterated.
        Document.LegalPerson = Document.ToLegalPersonDto();
        foreach (var item in Document.Items.Where(w => w.Type == "V").ToList())
            await RemoveItem((RegisterInvoiceItem)item);

        // Runs only for a new legal person with a nonzero discount while code table discounts are
        // not preferred. ItemDiscount mode offers to update existing lines and asks only if lines
        // exist. OfferDiscount mode offers to set the header discount.
        if (LegalPerson != null && LegalPerson.Discount != decimal.Zero && !PreferDiscountsFromCodeTable)
        {
            if (CommonParameters.LegalPersonDiscountMode == (int)LegalPersonDiscountMode.ItemDiscount)
            {
                if (Document.Items.Count != 0)
                {
                    var updateItemsDialogResult = await DialogService.ShowYesNoMessageBox(
                        Loc.GetDialogsInvoiceDiscountTitle(),
                        Loc.GetLegalPersonsApplyDiscountItems()
                    );

                    if (updateItemsDialogResult == true)
                        UpdateDiscountOnItems(LegalPerson.Discount, false, false);
                }
            }
            else if (CommonParameters.LegalPersonDiscountMode == (int)LegalPersonDiscountMode.OfferDiscount)
            {
                var updateHeadDialogResult = await DialogService.ShowYesNoMessageBox(
                    Loc.GetDialogsInvoiceDiscountTitle(),
                    Loc.GetLegalPersonsApplyDiscountHead()
                );

                if (updateHeadDialogResult == true)
                    await UpdateDiscountOnHead(LegalPerson.Discount, false);
            }
        }
        else if (LegalPerson == null)
        {
            // With the legal person cleared in ItemDiscount mode and some line discounted, "yes"
            // zeroes the line discounts. Any other answer keeps them and passes ManuallyEntered to
            // UpdateDiscountSourceFromLegalPerson.
            if (CommonParameters.LegalPersonDiscountMode == (int)LegalPersonDiscountMode.ItemDiscount
                && Document.Items.Any(f => f.DiscountPercent != decimal.Zero) && Document.Items.Count != 0)
            {
                var updateItemsDialogResult = await DialogService.ShowYesNoMessageBox(
                    Loc.GetDialogsInvoiceDiscountTitle(),
                    Loc.GetLegalPersonsRemoveDiscount()
                );

                if (updateItemsDialogResult == true)
                    UpdateDiscountOnItems(decimal.Zero, true, false);
                else
                    UpdateDiscountSourceFromLegalPerson(ItemPriceSourceEnum.ManuallyEntered);
            }
            else if (CommonParameters.LegalPersonDiscountMode == (int)LegalPersonDiscountMode.OfferDiscount)
            {
                // A header discount is offered for removal only when it has a value and is
                // nonzero.
                if (Document.DiscountPercent != decimal.Zero && Document.DiscountPercent.HasValue)
                {
                    var updateHeadDialogResult = await DialogService.ShowYesNoMessageBox(
                                                        Loc.GetDialogsInvoiceDiscountTitle(),
                                                        Loc.GetLegalPersonsRemoveDiscount()
                                                    );

                    if (updateHeadDialogResult == true)
                        await UpdateDiscountOnHead(decimal.Zero, false);
                }
            }
        }

        // Whatever the dialogs answered, every line is recalculated and the draft saved, and the
        // method returns true.
        RecalculateAllInvoiceItems();
        await UpdateDraftDocument(Document).ConfigureAwait(false);

        return true;
    }

    public async Task<bool> UpdateInvoiceHeaderFooterDescription(InvoiceAdditionalDataModel data)
    {
        // Outside technical correction the change is persisted first. A null result, a failed
        // result or false Data throws, and the document keeps its old text. During technical
        // correction only the in-memory fields change.
        if (RegisterStateViewModel.IsTechnicalCorrection == false)
        {
            var command = new UpdateInvoiceHeaderFooterDescriptionCommand
            {
                Id = Document.Id,
                HeaderDescription = data.HeaderDescription,
                FooterDescription = data.FooterDescription
            };

            var result = await Mediator.Send(command);
            if (result == null || !result.Succeeded || !result.Data)
            {
                throw new UserFriendlyException(result?.ErrorLines ?? string.Empty, Loc.GetExceptionCannotUpdateDescription());
            }
        }
        Document.HeaderDescription = data.HeaderDescription;
        Document.FooterDescription = data.FooterDescription;
        return true;
    }

    public async Task<bool> UpdateInvoiceDocument(string document)
    {
        // Null is turned into an empty string, so both the command and the in-memory document get
        // the same non-null value.
        document ??= string.Empty;
        if (RegisterStateViewModel.IsTechnicalCorrection == false)
        {
            {
                var command = new UpdateInvoiceDocumentCommand()
                {
                    Id = Document.Id,
                    Document = document,
                };

                var result = await Mediator.Send(command);
                // The same failure rule as for descriptions applies: throw before touching
                // Document.Document, and return true otherwise.
                if (result == null || !result.Succeeded || !result.Data)
                {
                    throw new UserFriendlyException(result?.ErrorLines ?? string.Empty, Loc.GetExceptionCannotUpdateInvoice());
                }
            }
        }
        Document.Document = document;
        return true;
    }

}
