using AutoMapper;
using miteRen.Common;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Extensions;
using miteRen.Common.Helpers;
using miteRen.Common.Localization.Shared;
using miteRen.Common.Models;
using miteRen.Common.Models.PosDeviceConfiguration;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Core.Application.Client.Features.Invoice.Commands;
using miteRen.Core.Application.Client.Features.Invoice.Services;
using miteRen.Logger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Presentation.Client.Model.Register
{
    public partial class RegisterInvoiceViewModel : RegisterBaseItemViewModel<RegisterInvoice, RegisterInvoiceItem, RegisterInvoiceHeaderViewModel>, IDraftDocumentService<RegisterInvoice, RegisterInvoiceItem>
    {
        /// <summary>
        /// DiscountMode is passed as-is into the price-list and discount queries.
        /// </summary>
#if REPEAT_BUILT_FROM_RegisterInvoiceViewModel // repeat: the build takes these members from RegisterInvoiceViewModel.cs
        public int DiscountMode { get; set; }
        private CommonParamModel CommonParameters { get; }
        private PosDeviceConfigurationItem CurrentPosDevice { get; }
#endif
        
#if REPEAT_BUILT_FROM_RegisterInvoiceViewModel // repeat: the build takes these members from RegisterInvoiceViewModel.cs
        public required IDocumentCalculationService<InvoiceItemDto> InvoiceCalculationService { get; init; }
        public required IInvoiceService InvoiceService { get; init; }
#endif

        /// <summary>
        /// These flags record whether the other tax rate is currently applied. They are set by
        /// ApplySmallAdjustment.
        /// </summary>
#if REPEAT_BUILT_FROM_RegisterInvoiceViewModel // repeat: the build takes these members from RegisterInvoiceViewModel.cs
        public bool SmallAdjustmentApplied { get; set; }
        public bool SmallAdjustmentNew { get; set; }
        public bool SmallAdjustmentPrompted { get; set; }
#endif

        public async Task PrintAsPdf(InvoiceDto Invoice, string printerId = "", string printReason = "", bool forceShow = false)
        {
            if (Invoice != null)
            {
                List<byte> pdf = [];
                PrintSettingsDto printSettings = await PrintService.GetDefaultSettings("");
                // When no report is configured, or forceShow is set, the user picks the report and
                // printer in a dialog. Cancelling that dialog produces no PDF.
                if(forceShow || string.IsNullOrEmpty(printSettings.SelectedReport))
                {
                    PrintSettingsDto result = await PosDialogService.GetPrintDialogContent(printSettings.SelectedReport, printSettings.SelectedPrinter);
                    if(Invoice != null && result != null)
                        pdf.AddRange(await PrintService.PrintInvoiceToPdf(Invoice, printerId, result.SelectedReport, result.SaveToContext, printReason));
                }
                else if(Invoice != null)
                    pdf.AddRange(await PrintService.PrintInvoiceToPdf(Invoice, printerId, printSettings.SelectedReport, false, printReason));

                // The viewer opens only when rendering produced bytes.
                if(pdf.Any())
                {
                    await PosDialogService.GetPrintPDFDialog([.. pdf]);
                }
            }
        }

        public void SendInvoiceToServer()
        {
            // When a send is already running, the request is only flagged for repetition, so two
            // sends never start at once.
            if (SynchronizationWrapper.IsRunning)
            {
                SynchronizationWrapper.Repeat = true;
            }
            else
            {
                SynchronizationWrapper.OnFinished = (result, exception) =>
                {
                };
                TaskHelper.ExecuteTask(async cancellationToken =>
                {
                    return cancellationToken.IsCancellationRequested ? "Otkazano" : "Nema invoice-ova za štampu";
                }, SynchronizationWrapper);
                // The navigation container is refreshed so it can show that a send has started. It
                // is skipped when no container is present.
                RegisterPortraitNavigationContainer?.OnStateChanged();
            }
        }

        public void UpdateDiscountOnItems(decimal Discount, bool clear, bool raiseOnInvoiceItemsChanged = true)
        {
            if (clear)
            {
                // Current quantities and forced price lists are sent so the price list can resolve
                // each line's discount in one query.
                List<ItemInfo> Items = Document.Items.Select(s =>
                    new ItemInfo()
                    {
                        ItemCode = s.ItemCode,
                        ForcedPriceList = s.ForcedPriceList,
                        InvoiceItemId = s.Id,
                        Quantity = s.Quantity.GetValueOrDefault()
                    }).Distinct().ToList();

                var discounts = PricelistService.GetPricesAndDiscounts(
                    new GetPriceAndDiscountInfoQuery() { Items = Items, DefaultPricelistId = CurrentPosDevice.DefaultPriceSegment, ForcedPricelistId = Document.PriceSegmentId, DiscountMode = DiscountMode, PreferDiscountsFromCodeTable = PreferDiscountsFromCodeTable });

                foreach (InvoiceItemDto item in Document.Items)
                {
                    // Resetting the alert flag lets the insufficient-margin warning show again
                    // after the discount changes.
                    if (item is RegisterInvoiceItem r)
                        r.InsufficientMarginAlerted = false;

                    // Only lines whose discount came from the customer are reverted. Their
                    // discount is taken from the price list when it is non-zero, otherwise from
                    // the cached item, otherwise zero.
                    if (item.ItemDiscountSource == (int)ItemPriceSourceEnum.LegalPerson)
                    {
                        var discount = discounts.FirstOrDefault(f => f.ItemCode.Equals(item.ItemCode));
                        if (discount != null && discount.Discount != 0)
                            item.DiscountPercent = discount.Discount;
                        else
                        {
                            if (CodeTableCacheService.ItemsMap.TryGetValue(item.ItemCode, out var itemDto))
                                item.DiscountPercent = itemDto.DiscountPercent;
                            else
                                item.DiscountPercent = 0M;
                        }

                        // Once reverted, the line no longer counts as customer-derived, so a
                        // second clear leaves it alone.
                        item.ItemDiscountSource = (int)ItemPriceSourceEnum.FromPricelist;
                    }
               
                    InvoiceCalculationService.CalculateDocumentItem(item, true, ParameterLoader.CompoundItemMode);
                }
            }
            else
            {
                Dictionary<string, DiscountInfoForItemDto> discountMap = [];
                if (PreferDiscountsFromCodeTable)
                {
                    List<ItemInfo> Items = Document.Items.Select(s =>
                    new ItemInfo()
                    {
                        ItemCode = s.ItemCode,
                        ForcedPriceList = s.ForcedPriceList,
                        InvoiceItemId = s.Id,
                        Quantity = s.Quantity.GetValueOrDefault()
                    }).Distinct().ToList();

                    var discounts = PricelistService.GetDiscount(
                        new GetDiscountQuery() { Items = Items, LegalPersonId = Document.LegalPerson?.Id, DiscountMode = DiscountMode });
                    // Found discounts are grouped by ItemCode, keeping the first one. Two can share
                    // a code when the same item appears on several lines, because Distinct
                    // compares ItemInfo instances rather than codes.
                    discountMap = discounts.Where(w => w.DiscountFound).GroupBy(w => w.ItemCode).ToDictionary(g => g.Key, g => g.First());
                }

                foreach (InvoiceItemDto item in Document.Items)
                {
                    if (item is RegisterInvoiceItem r)
                        r.InsufficientMarginAlerted = false;
                    
                    // A discount found in the code table wins over any customer discount for that
                    // item code. The source is reset so the line is not treated as
                    // customer-derived.
                    if (discountMap.TryGetValue(item.ItemCode, out DiscountInfoForItemDto discountInfo))
                    {
                        item.DiscountPercent = discountInfo.Discount;
                        item.ItemDiscountSource = (int)ItemPriceSourceEnum.FromPricelist;
                        item.ItemDiscountCalculationDescription = discountInfo.Description;
                        InvoiceCalculationService.CalculateDocumentItem(item, true, ParameterLoader.CompoundItemMode);
                        continue;
                    }

                    if (CommonParameters.LegalPersonDiscountMode == (int)LegalPersonDiscountMode.ItemDiscount && Document.LegalPerson != null && Document.LegalPerson.Discount != decimal.Zero)
                    {
                        // The priority mode decides whether the customer discount replaces the
                        // line's current one. LegalPersonFirst replaces it only when the line has
                        // no discount, and LegalPersonAlwaysFirst always replaces it. HigherFirst
                        // and LowerFirst compare the customer's own discount with the line
                        // discount, but the value written is the Discount argument.
                        if (CommonParameters.LegalPersonDiscountPriorityMode == LegalPersonDiscountPriorityModeEnum.LegalPersonFirst && item.DiscountPercent == 0)
                        {
                            item.DiscountPercent = Discount;
                            // Marking the source as LegalPerson lets a later clear pass, or
                            // UpdateDiscountSourceFromLegalPerson, find exactly these lines.
                            item.ItemDiscountSource = (int)ItemPriceSourceEnum.LegalPerson;
                        }
                        else if (CommonParameters.LegalPersonDiscountPriorityMode == LegalPersonDiscountPriorityModeEnum.LegalPersonAlwaysFirst)
                        {
                            item.DiscountPercent = Discount;
                            item.ItemDiscountSource = (int)ItemPriceSourceEnum.LegalPerson;
                        }
                        else if (CommonParameters.LegalPersonDiscountPriorityMode == LegalPersonDiscountPriorityModeEnum.HigherFirst && Document.LegalPerson.Discount >= item.DiscountPercent)
                        {
                            item.DiscountPercent = Discount;
                            item.ItemDiscountSource = (int)ItemPriceSourceEnum.LegalPerson;
                        }
                        else if (CommonParameters.LegalPersonDiscountPriorityMode == LegalPersonDiscountPriorityModeEnum.LowerFirst && Document.LegalPerson.Discount <= item.DiscountPercent)
                        {
                            item.DiscountPercent = Discount;
                            item.ItemDiscountSource = (int)ItemPriceSourceEnum.LegalPerson;
                        }
                    }

                    InvoiceCalculationService.CalculateDocumentItem(item, true, ParameterLoader.CompoundItemMode);
                }
            }

            // Every line is recalculated individually above. The whole document is recalculated
            // afterwards so totals reflect the new line values.
            RecalculateAllInvoiceItems();
        }

        public void UpdateDiscountSourceFromLegalPerson(ItemPriceSourceEnum source)
        {
            foreach (InvoiceItemDto item in Document.Items)
            {
                if (item.ItemDiscountSource == (int)ItemPriceSourceEnum.LegalPerson)
                    item.ItemDiscountSource = (int)source;

                // Lines are recalculated even when their source is unchanged, and document totals
                // are refreshed afterwards.
                InvoiceCalculationService.CalculateDocumentItem(item, true, ParameterLoader.CompoundItemMode);
            }

            RecalculateAllInvoiceItems();
        }

        public async Task UpdateDiscountOnHead(decimal Discount, bool raiseOnInvoiceItemsChanged = true)
        {
            // The header discount is stored and persisted before the line work runs in the
            // background. The caller therefore returns before the lines are updated.
            Document.DiscountPercent = Discount;
            await InvoiceService.UpdateDiscount(Document);
            TaskHelper.ExecuteTask(async cancellationToken =>
            {
                foreach (InvoiceItemDto item in Document.Items)
                {
                    if (item is RegisterInvoiceItem r)
                        r.InsufficientMarginAlerted = false;
                    
                    item.DiscountPercentHead = Discount;
                    InvoiceCalculationService.CalculateDocumentItem(item, true, ParameterLoader.CompoundItemMode);
                    // Sub-items carry the header discount too, so a compound item's parts stay
                    // consistent with their parent.
                    foreach (var subItem in item.SubItems)
                    {
                        subItem.DiscountPercentHead = Discount;
                        // SetHeadDiscountOnItem receives mapped copies rather than the document's
                        // own line objects.
                        RegisterInvoiceItem ri = Mapper.Map<RegisterInvoiceItem>(subItem);
                        await SetHeadDiscountOnItem(ri, Discount);
                    }
                    RegisterInvoiceItem rd = Mapper.Map<RegisterInvoiceItem>(item);
                    await SetHeadDiscountOnItem(rd, Discount);
                }

                // Callers that update several things at once can pass false to skip the delayed
                // items-changed notification.
                if(raiseOnInvoiceItemsChanged)
                    await OnInvoiceItemsChangedDelayed();

                await UpdateDraftDocument(Document).ConfigureAwait(false);
            });
        }

        public async Task ApplySmallAdjustment(InvoiceDto invoice, bool apply = false, CancellationToken cancellationToken = default)
        {
            int cfg = 100;
            decimal? sumPositive = invoice.Items.Where(w => w.Type == "A").Sum(s => s.ValueWithoutVAT);
            decimal? sumNegative = invoice.Items.Where(w => w.Type == "S").Sum(s => s.ValueWithoutVAT);

            // Qualifying lines switch to the other rate only when line values of type "A" sum to
            // less than those of type "S". If either sum has no values, the comparison is false
            // and the else branch restores any switched lines.
            if (sumPositive < sumNegative)
            {

                foreach (InvoiceItemDto item in invoice.Items.Where(w => (w.Type == "A" || w.Type == "S") && w.VATRateId == "S"))
                {
                    // The original rate, price and price source are saved before being
                    // overwritten, so the else branch can restore them exactly. Lines without a
                    // saved rate are never touched by that restore.
                    item.SmallAdjustmentVATRateId = item.VATRateId;
                    item.SmallAdjustmentItemPrice = item.ItemPrice;
                    item.SmallAdjustmentItemPriceSource = item.ItemPriceSource;
                    item.VATRateId = "R2";
                    item.VATRate = GetVatRate(item.VATRateId, DateTime.Now);
                    // Price is rebuilt from the base price at the new rate, which cfg turns into a
                    // fraction. Base 10.00 at rate 20 gives 10.00 + 10.00 * 0.20 = 12.00, rounded
                    // to PriceNumberOfDecimals.
                    item.ItemPrice = (item.BasePriceWithoutVAT + item.BasePriceWithoutVAT * (item.VATRate / cfg)).RoundTo(ParameterLoader.PriceNumberOfDecimals);
                    item.ItemPriceSource = (int)ItemPriceSourceEnum.FromPricelist;
                    InvoiceCalculationService.CalculateDocumentItem(item, true, ParameterLoader.CompoundItemMode);
                    // During a technical correction the changed line stays only in memory and is
                    // not sent as an update command.
                    if (!RegisterStateViewModel.IsTechnicalCorrection)
                    {
                        UpdateInvoiceItemCommand c = new() { InvoiceItemDto = item };
                        await Mediator.Send(c, cancellationToken);
                    }
                }


                SmallAdjustmentApplied = true;
                SmallAdjustmentNew = false;
            }
            else
            {
                foreach (InvoiceItemDto item in invoice.Items.Where(w => (w.Type == "A" || w.Type == "S") && !string.IsNullOrEmpty(w.SmallAdjustmentVATRateId)))
                {
                    item.ItemPrice = item.SmallAdjustmentItemPrice;
                    item.ItemPriceSource = item.SmallAdjustmentItemPriceSource;
                    item.VATRateId = item.SmallAdjustmentVATRateId;
                    item.SmallAdjustmentVATRateId = null;
                    item.VATRate = GetVatRate(item.VATRateId, DateTime.Now);
                    InvoiceCalculationService.CalculateDocumentItem(item, true, ParameterLoader.CompoundItemMode);
                    if (!RegisterStateViewModel.IsTechnicalCorrection)
                    {
                        UpdateInvoiceItemCommand c = new() { InvoiceItemDto = item };
                        await Mediator.Send(c, cancellationToken);
                    }

                }

                SmallAdjustmentApplied = false;
                SmallAdjustmentPrompted = false;
                SmallAdjustmentNew = false;
            }

            // The draft is saved once after all lines are updated, in both branches.
            await UpdateDraftDocument(Document).ConfigureAwait(false);
        }
    }
}
