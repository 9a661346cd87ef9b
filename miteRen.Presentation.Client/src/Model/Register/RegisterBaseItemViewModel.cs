/*
 * Turns a scanned or typed code into candidate items and manages the item-side parts of a register
 * screen for a document type. Lookups run against the code table cache and a mediator query. The
 * base view model supplies the parameters, cache, mediator and dialog services. Component
 * properties are assigned from outside and may still be null, so the members that use them fall
 * back to a completed task or do nothing. GetItemsByEAN adds candidates from four sources in a
 * fixed order and then keeps the first entry per item code, so earlier sources win. Selection
 * dialogs either hand the choice back to the caller or add the item or partner directly.
 */
using AutoMapper;
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document;
using miteRen.Common.Enumerations;
using miteRen.Common.Extensions;
using miteRen.Common.Helpers;
using miteRen.Common.Interfaces;
using miteRen.Common.Localization.Services;
using miteRen.Common.Models;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Components;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using miteRen.Core.Application.Client.Features.PosParameter.Service;
using miteRen.Core.Application.Client.Services;
using miteRen.Logger.Interfaces;
using miteRen.Presentation.Client.Model.DataGridTiles;
using miteRen.Presentation.Client.Services.Dialog;
using miteRen.Presentation.Client.Services.Page;
using miteRen.Presentation.Client.Shared.Components.Register;
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using miteRen.Presentation.Client.Services;

namespace miteRen.Presentation.Client.Model.Register
{
    /// <summary>
    /// Abstract register view model for documents with items; T is the document head, TItem the
    /// item row, H the header view model bound to T.
    /// </summary>
    public abstract class RegisterBaseItemViewModel<T, TItem, H> : RegisterBaseViewModel<T, TItem, H> where T : DocumentHeadDto where TItem : DocumentItemDto where H : RegisterHeaderViewModel<T>
    {
        public RegisterBaseItemViewModel(
            IPosAppContext posContext,
            ICodeTableCacheService codeTableCacheService,
            IRegisterLoginService loginService,
            ClientLocalizer loc,
            CommonLocalizer commonLoc,
            IMediator mediator,
            IPricelistService pricelistService,
            IPosParameterService posParameterService,
            IParameterService parameterService,
            ICommonParametersLoader parameterLoader,
            IPosDialogService dialogs,
            ISDialogService dialogService,
            IMapper mapper,
            NavigationManager navigationManager,
            IJSRuntime jsInvoker,
            ILogger logger,
            IPageService pageService,
            EnumLocalizer enumLoc,
            miteRen.Core.Application.Client.Services.IPosPrintService printService,
            RegisterLayoutService layoutService) : base(posContext,
                                                 codeTableCacheService,
                                                 loginService,
                                                 loc,
                                                 commonLoc,
                                                 mediator,
                                                 pricelistService,
                                                 posParameterService,
                                                 parameterService,
                                                 parameterLoader, dialogs,
                                                 dialogService,
                                                 mapper,
                                                 navigationManager,
                                                 jsInvoker,
                                                 logger,
                                                 pageService,
                                                 enumLoc,
                                                 printService,
                                                 layoutService)
        {
        }

        /// <summary>
        /// Delegates to the base loader so subclasses can reload parameters through one protected
        /// entry point.
        /// </summary>
        protected Task LoadParameters()
        {
            return LoadBaseParameters();
        }

        public ItemsToolbarPanel<T, TItem, H> ItemsToolbarPanel { get; set; }

        public miteRen.Common.UI.Shared.Components.SearchBox ItemSearch { get; set; }

        /// <summary>
        /// Returns a completed task while the search box reference has not yet been assigned, so
        /// callers can always await it.
        /// </summary>
        public Task FocusItemSearch() => ItemSearch?.SetFocus() ?? Task.CompletedTask;

        public ItemsContainer<T, TItem, H> ItemsContainer { get; set; }

        public RegisterDraftDocuments RegisterDraftDocuments { get; set; }

        public DataGridTilesViewModel<T, TItem, H> GridTilesModel { get; set; } = new();

        public TaskResultWrapper<string> SynchronizationWrapper { get; set; } = new(true);

        public abstract Task AddSelectedItemRequest(ItemDto item, ItemEANDto EAN = null);
        /// <summary>
        /// By default a picker selection is added like any other item, without EAN data.
        /// </summary>
        public virtual Task AddPickerSelectedItemRequest(ItemDto item) => AddSelectedItemRequest(item);

        public abstract Task AddSelectedVoucherRequest(ItemDto item);

        public abstract Task ReloadParameters();

        public abstract Dictionary<string, decimal> GetLastUsedInventory();

        /// <summary>
        /// True only when the code table discount parameter is on and the legal person discount
        /// mode is not OfferDiscount; missing parameters yield false, and the short-circuit keeps
        /// the second access from running on null.
        /// </summary>
        protected bool PreferDiscountsFromCodeTable =>
            (ParameterLoader?.CommonParameters?.DiscountFromCodeTable ?? false) &&
            ParameterLoader.CommonParameters.LegalPersonDiscountMode != (int)LegalPersonDiscountMode.OfferDiscount;

        protected bool HasPreferredDiscountFromCodeTable(DiscountInfoForItemDto discountInfo)
        {
            return PreferDiscountsFromCodeTable && discountInfo?.DiscountFound == true;
        }

        /// <summary>
        /// Decides whether the price info discount applies: never without price info, never for a
        /// null or zero discount unless DiscountToZero is set, and not when a code table discount
        /// is both preferred and found. For example, Discount 0 with DiscountToZero true still
        /// applies and forces a zero discount.
        /// </summary>
        protected bool ShouldApplyPriceInfoDiscount(DiscountInfoForItemDto discountInfo, PriceInfoForItemDto priceInfo)
        {
            if (priceInfo == null)
                return false;

            if (!priceInfo.DiscountToZero && priceInfo.Discount.GetValueOrDefault() == 0)
                return false;

            return !HasPreferredDiscountFromCodeTable(discountInfo);
        }

        /// <summary>
        /// Null input is treated as empty, so the exact and pattern searches still run and find
        /// nothing unusual. Because the final dedupe keeps the first entry per code, a weighted EAN
        /// result with quantity or value beats plain matches for the same item.
        /// </summary>
        public async Task<List<ItemEANDto>> GetItemsByEAN(string EAN)
        {
            EAN ??= string.Empty;

            List<ItemEANDto> EANResults = new List<ItemEANDto>();

            // Weighted parsing needs at least two characters, because the first two digits select
            // the EAN configuration.
            if ((ParameterLoader.CommonParameters?.WeightedEANCodesMode ?? (int)WeightedEANCodesMode.Disabled) != (int)WeightedEANCodesMode.Disabled && EAN.Length > 1)
            {
                int EANType;

                // The prefix must parse as a number with a matching configuration, the code length
                // must equal the configured total, and the 1-based item id range must lie inside
                // the code.
                if (int.TryParse(EAN.Substring(0, 2), out EANType)
                    && CodeTableCacheService.EANCodeConfigurationsLookup.TryGetValue(EANType, out EANCodeConfigDto config)
                    && EAN.Length == config.TotalLenght
                    && config.ItemIdStartIndex > 0 && config.ItemIdLength > 0
                    && config.ItemIdStartIndex - 1 + config.ItemIdLength <= EAN.Length)
                {
                    string itemID = EAN.Substring(config.ItemIdStartIndex - 1, config.ItemIdLength);

                    if ((ParameterLoader.CommonParameters?.WeightedEANCodesMode ?? (int)WeightedEANCodesMode.Disabled) == (int)WeightedEANCodesMode.IDFromConfigurationAndPLUCode)
                    {
                        // In PLU mode the key is the code minus its last QuantityLength + 1
                        // characters. With TotalLenght 13 and QuantityLength 5 that is the first 7
                        // characters; without a match the item code becomes empty.
                        string pluCodePart = EAN.Substring(0, config.TotalLenght - (config.QuantityLength + 1));
                        itemID = CodeTableCacheService.PLUCodesLookup[pluCodePart].FirstOrDefault()?.ItemCode ?? string.Empty;
                    }

                    decimal? quantity = null, value = null;

                    // Bulk fields are read with three implied decimals, Quantity fields as whole
                    // numbers (a failed parse gives 0), and Value fields fill Value instead of
                    // Quantity.
                    if (config.Type == EANCodeType.Bulk)
                    {
                        string quantitySubstring = EAN.Substring(config.QuantityStartIndex - 1, config.QuantityLength);
                        quantity = EANValueQuantityParser(quantitySubstring);
                    }
                    else if (config.Type == EANCodeType.Quantity)
                    {
                        int.TryParse(EAN.Substring(config.QuantityStartIndex - 1, config.QuantityLength), out int q);
                        quantity = q;
                    }
                    else if (config.Type == EANCodeType.Value)
                    {
                        string valueSubstring = EAN.Substring(config.QuantityStartIndex - 1, config.QuantityLength);
                        value = EANValueQuantityParser(valueSubstring);
                    }

                    // Only the entry from a weighted code carries a quantity or value.
                    EANResults.Add(new ItemEANDto { ItemCode = itemID, EAN = EAN, Quantity = quantity, Value = value });
                }
            }

            // Exact search of item by ID and barcode
            if (CodeTableCacheService.Items.Where(w => w.Id.ToUpperInvariant().Equals(EAN.ToUpperInvariant()) || w.Barcode?.ToUpperInvariant().Equals(EAN.ToUpperInvariant()) == true).Any())
            {
                // Matches on id or barcode ignoring case. Quantity and SerialNumber are unset
                // here, so the dedupe key reduces to the item code.
                EANResults.AddRange(CodeTableCacheService.Items.Where(w => w.Id.ToUpperInvariant().Equals(EAN.ToUpperInvariant()) || w.Barcode?.ToUpperInvariant().Equals(EAN.ToUpperInvariant()) == true).Select(s => new ItemEANDto
                {
                    ItemCode = s.Id,
                    EAN = s.Barcode
                }).DistinctBy(f => new { f.ItemCode, f.Quantity, f.SerialNumber }));
            }
            else // Exact search failed, try to find some "similar" items
            {
                // Allows any leading zeros before the escaped input, anchored at both ends: "123"
                // matches "123" and "000123" but not "1234". This match is case-sensitive.
                string pattern = "^0*" + Regex.Escape(EAN) + "$";

                EANResults.AddRange(CodeTableCacheService.Items
                    .Where(f => Regex.IsMatch(f.Id, pattern) || (f.Barcode != null && Regex.IsMatch(f.Barcode, pattern)))
                    .Select(s => new ItemEANDto
                    {
                        ItemCode = s.Id,
                        EAN = s.Barcode
                    }).DistinctBy(
                        f => new { f.ItemCode, f.Quantity, f.SerialNumber }));
            }

            var query = new GetItemsByEANQuery
            {
                EAN = EAN
            };

            // Results from the query are appended only when it succeeds and returns at least one
            // entry.
            var result = await Mediator.Send(query);

            if (result != null && result.Succeeded && result.Data != null && result.Data.Any())
            {
                EANResults.AddRange(result.Data);
            }

            // Supplier code matches come last, so they are kept only for codes not already found.
            EANResults.AddRange(GetItemsBySupplierId(EAN));

            return EANResults.DistinctBy(d => d.ItemCode).ToList();
        }

        /// <summary>
        /// Reads an all-digit string as a number with the last three digits as decimals, because
        /// the exponent starts at length minus 4. For example, "01250" gives 0*10 + 1 + 0.2 + 0.05
        /// + 0 = 1.25. An empty string gives 0, and any non-digit character gives 1.
        /// </summary>
        private static decimal EANValueQuantityParser(string EANValueQuantityString)
        {
            if (EANValueQuantityString.All(char.IsDigit))
            {
                int exponent = EANValueQuantityString.Length - 4;
                double value = 0;

                foreach (var c in EANValueQuantityString)
                {
                    value += (c - '0') * Math.Pow(10, exponent);
                    exponent--;
                }
                return (decimal)value;
            }

            return 1;
        }

        /// <summary>
        /// Matches the supplier item code ignoring case and skips items with no supplier code. A
        /// null value matches nothing because string.Equals(null) is false.
        /// </summary>
        public List<ItemEANDto> GetItemsBySupplierId(string value)
        {
            List<ItemEANDto> EANIfEquelSupplierId = new List<ItemEANDto>();

            EANIfEquelSupplierId.AddRange(CodeTableCacheService.Items
                .Where(f => !string.IsNullOrEmpty(f.SupplierItemCode) && f.SupplierItemCode.ToUpperInvariant().Equals(value?.ToUpperInvariant()))
                .Select(s => new ItemEANDto
                {
                    ItemCode = s.Id
                }));

            return EANIfEquelSupplierId;
        }

        /// <summary>
        /// The dialog variable is declared before Show so that the callbacks, which capture it, can
        /// close the dialog once it is assigned. The caller's callback gets a tuple in which
        /// exactly one side is null.
        /// </summary>
        public void ShowItemOrLegalPersonSelectionDialog(List<ItemDto> item, List<LegalPersonSearchDto> legalPersons, EventCallback<(ItemDto Item, LegalPersonSearchDto LegalPerson)> onSelectedCallback)
        {
            ISDialogReference dialog = null;

            dialog = DialogService.Show<ItemOrLegalPersonSelectionDialogContent>(Loc.GetDialogsItemOrLegalPersonTitle(),
                    (p) =>
                    {
                        p.Add("Items", item);
                        p.Add("LegalPersons", legalPersons);
                        p.Add("OnItemClicked", EventCallback.Factory.Create<ItemDto>(this, async (selectedItem) =>
                        {
                            await onSelectedCallback.InvokeAsync((selectedItem, null));
                            dialog?.Close();
                        }));
                        p.Add("OnLegalPersonClicked", EventCallback.Factory.Create<LegalPersonSearchDto>(this, async (legalPerson) =>
                        {
                            await onSelectedCallback.InvokeAsync((null, legalPerson));
                            dialog?.Close();
                        }));
                        p.Add("OnCancelClicked", EventCallback.Factory.Create(this, () =>
                        {
                            dialog?.Close();
                        }));
                    },
                    opt =>
                    {
                        // The default footer is hidden and replaced by a single styled cancel
                        // button.
                        opt.HideDefaultFooterButtons = true;
                        opt.UseFooterBackgroundShading = false;
                        opt.ShowContentBorder = false;
                        opt.Width = "800px";
                        opt.AddCancelButton(s => s.Class = "selector-cancel-button");
                    });
        }

        /// <summary>
        /// Same dialog as ShowItemOrLegalPersonSelectionDialog, but it acts on the choice itself:
        /// an item goes through AddSelectedItemRequest with no EAN, and a legal person goes to the
        /// partner search, which is skipped when that component is absent.
        /// </summary>
        public void SelectItemOrLegalPerson(List<ItemDto> item, List<LegalPersonSearchDto> legalPersons)
        {
            ISDialogReference dialog = null;

            dialog = DialogService.Show<ItemOrLegalPersonSelectionDialogContent>(Loc.GetDialogsItemOrLegalPersonTitle(),
                p =>
                {
                    p.Add("Items", item);
                    p.Add("LegalPersons", legalPersons);
                    p.Add("OnItemClicked", EventCallback.Factory.Create<ItemDto>(this, async (selectedItem) =>
                    {
                        await AddSelectedItemRequest(selectedItem, null);
                        dialog?.Close();
                    }));
                    p.Add("OnLegalPersonClicked", EventCallback.Factory.Create<LegalPersonSearchDto>(this, async (legalPerson) =>
                    {
                        await (LegalPersonSearch?.SetPartner(legalPerson, false, true) ?? Task.CompletedTask);

                        dialog?.Close();
                    }));
                    p.Add("OnCancelClicked", EventCallback.Factory.Create(this, () =>
                    {
                        dialog?.Close();
                    }));
                },
                opt =>
                {
                    opt.HideDefaultFooterButtons = true;
                    opt.UseFooterBackgroundShading = false;
                    opt.ShowContentBorder = false;
                    opt.Width = "800px";
                    opt.AddCancelButton(s => s.Class = "selector-cancel-button");
                });
        }

        public Task UpdateDraftDocument(T document)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Updates the stored draft first and then refreshes the container's draft list, so the
        /// list reflects the new state. Either step is skipped when its component is not assigned.
        /// </summary>
        public Task UpdateExistingDraftDocument(T document)
        {
            RegisterDraftDocuments?.UpdateDraft(document);

            return ItemsContainer?.RefreshDrafts() ?? Task.CompletedTask;
        }
    }
}
