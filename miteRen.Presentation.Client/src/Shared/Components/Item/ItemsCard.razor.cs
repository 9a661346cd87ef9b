/*
 * Code-behind for a Blazor component that lists invoice items and offers a card-level context menu
 * plus a per-item menu. Card menu entries appear only for callbacks the parent has bound. Clicks
 * are routed back by matching each entry's Id string against the same literals used when the
 * entries are built, so any Id change must be made in both places. The formatting helpers take
 * their decimal places from parameters and show null as zero.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.UI.Model;

namespace miteRen.Presentation.Client.Shared.Components.Item;

public partial class ItemsCard
{
    /// <summary>
    /// Drops every item that has a ConnectedDocumentType. The list is rebuilt from Items on each
    /// read.
    /// </summary>
    private IReadOnlyList<InvoiceItemDto> ValidItems =>
        Items
            .Where(f => !f.ConnectedDocumentType.HasValue)
            .ToList();

    [Parameter]
    public bool ReadOnly { get; set; }

    [Parameter]
    public bool IsVoided { get; set; }

    [Parameter]
    public EventCallback OnAddItemClicked { get; set; }

    [Parameter]
    public EventCallback OnPartialVoidClicked { get; set; }

    [Parameter]
    public EventCallback OnCopyItemsClicked { get; set; }

    [Parameter]
    public EventCallback OnReturnItemsClicked { get; set; }

    [Parameter]
    public EventCallback OnUseVoucherClicked { get; set; }

    [Parameter]
    public EventCallback<InvoiceItemDto> OnRemoveItemClicked { get; set; }

    [Parameter]
    public EventCallback<InvoiceItemDto> OnEditItemClicked { get; set; }

    /* outputting translations ============================================== */
    [Inject]
    private CommonLocalizer CommonLoc { get; set; }

    [Inject]
    private ClientLocalizer Loc { get; set; }

    [Parameter]
    [EditorRequired]
    public IReadOnlyList<InvoiceItemDto> Items { get; set; } = [];

    [Parameter]
    public string Currency { get; set; } = string.Empty;

    /// <summary>
    /// Used as the precision of the "n" format, so 1234.5 with the default 2 shows as "1,234.50"
    /// under en-US culture.
    /// </summary>
    [Parameter]
    public int AmountNumberOfDecimals { get; set; } = 2;

    [Parameter]
    public int QuantityNumberOfDecimals { get; set; } = 2;

    [Parameter]
    public int DiscountNumberOfDecimals { get; set; } = 2;

    [Parameter]
    public bool Collapsible { get; set; } = true;

    [Parameter]
    public bool ShowFooter { get; set; } = true;

    [Parameter]
    public bool EmphasizeItemsButton { get; set; }

    [Parameter]
    public bool CopyItemsVisible { get; set; } = true;

    /// <summary>
    /// Uses the same three conditions as GetContextMenuItems, so it is true exactly when that list
    /// would be non-empty; keep the two in step.
    /// </summary>
    private bool HasContextMenu =>
        (CopyItemsVisible && OnCopyItemsClicked.HasDelegate) ||
        OnUseVoucherClicked.HasDelegate ||
        OnReturnItemsClicked.HasDelegate;

    /// <summary>
    /// A new view model is built on each read, so the menu always matches the current parameters.
    /// </summary>
    private SContextMenuViewModel ContextMenuViewModel =>
        new()
        {
            Class = "items-card-context-menu",
            Items = GetContextMenuItems()
        };

    private SContextMenuViewModel ItemContextMenuViewModel =>
        new()
        {
            Class = "items-card-context-menu",
            Items = GetItemContextMenuItems()
        };

    private List<SContextMenuItemViewModel> GetContextMenuItems()
    {
        var items = new List<SContextMenuItemViewModel>();

        // Copy needs both the visibility flag and a bound callback, while the other two entries
        // need only a callback.
        if (CopyItemsVisible && OnCopyItemsClicked.HasDelegate)
        {
            items.Add(new SContextMenuItemViewModel
            {
                Id = "copy-items",
                Text = Loc.GetInvoicesInvoiceCopyItems(),
                IconClass = "items-card-context-menu-arrow"
            });
        }

        if (OnUseVoucherClicked.HasDelegate)
        {
            items.Add(new SContextMenuItemViewModel
            {
                Id = "use-voucher",
                Text = Loc.GetInvoicesInvoiceVoucherCardUse(),
                IconClass = "items-card-context-menu-arrow"
            });
        }

        if (OnReturnItemsClicked.HasDelegate)
        {
            items.Add(new SContextMenuItemViewModel
            {
                Id = "return-replace",
                Text = Loc.GetItemsCardReturnItems(),
                IconClass = "items-card-context-menu-arrow"
            });
        }

        return items;
    }

    private List<SContextMenuItemViewModel> GetItemContextMenuItems()
    {
        // Edit and remove are offered even when their callbacks are unbound; invoking an unbound
        // EventCallback does nothing.
        return new List<SContextMenuItemViewModel>
        {
            new()
            {
                Id = "edit-item",
                Text = CommonLoc.GetCommonTextEdit()
            },
            new()
            {
                Id = "remove-item",
                Text = CommonLoc.GetCommonTextRemove(),
                Type = SContextMenuItemType.Delete
            }
        };
    }

    private Task OnContextMenuItemClicked(SContextMenuItemViewModel item)
    {
        // An unrecognized Id falls through to a completed task and is ignored.
        return item.Id switch
        {
            "copy-items" => OnCopyItemsClicked.InvokeAsync(),
            "use-voucher" => OnUseVoucherClicked.InvokeAsync(),
            "return-replace" => OnReturnItemsClicked.InvokeAsync(),
            _ => Task.CompletedTask
        };
    }

    private Task OnItemContextMenuItemClicked(InvoiceItemDto documentItem, SContextMenuItemViewModel menuItem)
    {
        // The row's item is passed along so the parent knows which item to edit or remove.
        return menuItem.Id switch
        {
            "edit-item" => OnEditItemClicked.InvokeAsync(documentItem),
            "remove-item" => OnRemoveItemClicked.InvokeAsync(documentItem),
            _ => Task.CompletedTask
        };
    }

    private string FormatAmount(decimal? value)
    {
        // A null value is shown as zero, for example "0.00" with two decimals.
        return (value ?? 0).ToString($"n{AmountNumberOfDecimals}");
    }

    private string FormatQuantity(decimal? value)
    {
        return (value ?? 0).ToString($"n{QuantityNumberOfDecimals}");
    }

    private string FormatPercent(decimal? value)
    {
        // A space goes before the sign, for example 12.5 with two decimals gives "12.50 %".
        return $"{(value ?? 0).ToString($"n{DiscountNumberOfDecimals}")} %";
    }

    private string FormatQuantityWithUnit(InvoiceItemDto item)
    {
        var quantity = FormatQuantity(item.Quantity);
        // The unit is added only when it has non-whitespace text, for example quantity 3 with unit
        // "pcs" gives "3.00 pcs".
        return string.IsNullOrWhiteSpace(item.MeasurementUnit) ?
            quantity :
            $"{quantity} {item.MeasurementUnit}";
    }

    private static string ValueOrDash(string value)
    {
        // Null, empty or whitespace-only text is shown as a single dash.
        return string.IsNullOrWhiteSpace(value) ? "-" : value;
    }

    private string GetItemClass(InvoiceItemDto item)
    {
        List<string> cssClasses =
        [
            "items-card-item"
        ];

        // Voucher and advance items get the disabled class, giving "items-card-item
        // items-card-item-disabled".
        if (item.IsVoucher || item.IsAdvance)
        {
            cssClasses.Add("items-card-item-disabled");
        }

        return string.Join(
            " ",
            cssClasses);
    }
}
