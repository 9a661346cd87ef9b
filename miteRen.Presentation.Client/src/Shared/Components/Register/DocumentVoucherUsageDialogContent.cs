/*
 * Renders a voucher serial-number entry for a register document and resolves the typed serial into
 * a voucher line. Keystrokes only store the text in Item.SerialNumber. Enter, IsValid or
 * GetComponentData then run SearchSerial, which queries the voucher through MediatR and fills Item
 * from the matching entry in Vouchers. When the voucher is issued, sold, unexpired and unused,
 * SearchSerial raises ConfirmVoucher. IsValid runs a similar set of checks against the server,
 * also rejecting serials already on the document's Items, and caches its verdict in
 * IsVoucherValid. Two non-blocking semaphores drop overlapping searches and confirmations rather
 * than queuing them, and the SearchRunning flag lets the confirm path wait for a search in
 * progress.
 */
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document;
using miteRen.Common.Extensions;
using miteRen.Common.Interfaces;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Components;
using miteRen.Common.UI.Shared.Components.Controls;
using miteRen.Common.UI.Shared.Components.Dialog;
using miteRen.Core.Application.Client.Features.PosHardware.Queries;
using miteRen.Core.Domain.Client.Exceptions;
using miteRen.Presentation.Client.Model;

namespace miteRen.Presentation.Client.Shared.Components.Register
{
    /// <summary>
    /// Item is changed in place by the handlers and handed by reference to ConfirmVoucher, so the
    /// receiver gets the same object this component keeps editing. GetComponentData and IsValid are
    /// the public entry points from the two implemented interfaces.
    /// </summary>
    public class DocumentVoucherUsageDialogContent<TItem> : ComponentBase, IComponentDataProvider, IComponentDataValidator
        where TItem : DocumentItemDto
    {
        /// <summary>
        /// Sequence numbers are fixed literals so Blazor's diff can match frames between renders.
        /// The connected branch uses 0–14, the error branch 15–17 and the style block 18, so any
        /// added frame needs a new unique number rather than reusing one of these.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // HasConnection starts true and is set false only by LoadSerialNumbers on a
            // NoInternetAccessException. After that, the input is replaced by the exception's
            // message.
            if (HasConnection)
            {
                builder.OpenElement(0, "div");
                builder.AddMarkupContent(1, "<div class=\"vertical-spacer\"></div>");

                builder.OpenComponent<STextBox>(2);
                builder.AddComponentParameter(3, "PlaceHolder", Loc.GetSerialNumberSearchManual());
                builder.AddComponentParameter(4, "Id", "serialSearchBox");
                // A DebounceDelay of 1 keeps ValueChanged close to every keystroke; the handler
                // only stores text, so typing causes no server call.
                builder.AddComponentParameter(5, "DebounceDelay", 1);
                builder.AddComponentParameter(6, "Value", ManualSearch);
                // Enter goes to the parameterless OnManualValueConfirmed overload, which searches
                // and may then confirm; the explicit Func<Task> selects that overload over the
                // string one.
                builder.AddComponentParameter(7, "OnEnterKeyDown", EventCallback.Factory.Create<object>(this, new Func<Task>(OnManualValueConfirmed)));
                builder.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<string>(this, new Action<string>(OnManualSerialCodeSearch)));
                builder.AddComponentParameter(9, "Class", "row-margin");
                // IsValid and the Enter handler read the typed value through this captured
                // reference, and OnAfterRenderAsync focuses it.
                builder.AddComponentReferenceCapture(10, value => SearchBoxManual = (STextBox)value);
                builder.CloseComponent();

                builder.AddMarkupContent(11, "<div class=\"vertical-spacer\"></div>");

                if (!Valid)
                {
                    builder.OpenElement(12, "span");
                    builder.AddAttribute(13, "class", "Error");
                    builder.AddContent(14, Loc.GetSerialNumberError());
                    builder.CloseElement();
                }

                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(15, "b");
                builder.AddAttribute(16, "class", "VoucherError");
                builder.AddContent(17, ConnectionError);
                builder.CloseElement();
            }

            // Emitted in both branches, so the error classes are styled whether or not the input
            // is shown.
            builder.AddMarkupContent(18, """
                <style>
                    .VoucherError {
                        color: red;
                    }

                    .Error {
                        color: red;
                        font-weight: 500;
                    }

                    .SerialContainer {
                        min-height: 500px;
                        max-height: 500px;
                    }

                    .SelectedSerialNumber {
                    }

                    .SerialNumberGrid {
                        min-height: 380px;
                        max-height: 380px;
                    }

                    .SerialNumberLabel {
                        margin-bottom: 0px;
                    }

                    .row-margin {
                        margin-top: 5px;
                        margin-bottom: 5px;
                    }

                    .vertical-spacer {
                        height: 11px;
                    }

                    .voucher-search {
                        height: 30px;
                    }
                </style>
                """);
        }

        [Inject] private global::GeneratedLocalization.miteRen.Common.Localization.CommonLocalizer Common { get; set; }
        [Inject] private global::GeneratedLocalization.miteRen.Infrastructure.Client.ClientLocalizer Loc { get; set; }
        [Inject] private IMediator Mediator { get; set; }
        [Inject] private ISDialogService DialogService { get; set; }

        /// <summary>
        /// Lines already on the document. LoadSerialNumbers uses them to hide serials taken by
        /// lines of the same item code, and IsValid uses them to reject a serial that already
        /// appears on the document.
        /// </summary>
        [Parameter] public List<TItem> Items { get; set; } = [];
        /// <summary>
        /// The voucher line being built. When it is null, most handlers return early;
        /// OnInitializedAsync creates it only when exactly one voucher item exists.
        /// </summary>
        [Parameter] public ItemDto? Item { get; set; }
        /// <summary>
        /// Passed through to ConfirmVoucher. Typing or Enter in the manual box sets it true, and
        /// OnSerialCodeSearch sets it false.
        /// </summary>
        [Parameter] public bool ManualEntry { get; set; } = false;
        /// <summary>
        /// Every invocation in this component sets UsageMode to true and passes the live Item and
        /// Items.
        /// </summary>
        [Parameter] public EventCallback<DocumentVoucherAddModel<TItem>> ConfirmVoucher { get; set; }

        [CascadingParameter] public SDialogInstance DialogInstance { get; set; }

        /// <summary>
        /// Search is the text used by OnValueConfirmed and GetComponentData; ManualSearch mirrors
        /// the manual box value so re-renders keep what was typed.
        /// </summary>
        string Search { get; set; } = string.Empty;
        string ManualSearch { get; set; } = string.Empty;

        List<VoucherDto> SelectedSerialNumberDto { get; set; } = [];

        SearchBox? SearchBox { get; set; }
        STextBox? SearchBoxManual { get; set; }

        bool Valid { get; set; } = true;

        /// <summary>
        /// The subset of SerialNumbers whose ItemCode equals Item.Id; OnValueConfirmed selects its
        /// entry automatically when it holds exactly one.
        /// </summary>
        List<VoucherDto> ValidSerialNumbers { get; set; } = [];


        private Telerik.Blazor.Components.TelerikGrid<VoucherDto>? SerialGrid { get; set; }
        private STextBox? TextBox { get; set; }
        private Telerik.Blazor.Components.TelerikAutoComplete<VoucherDto>? SerialAuto { get; set; }
        private List<ItemDto> Vouchers { get; set; } = [];
        private List<VoucherDto> SerialNumbers { get; set; } = [];

        private STextBox? SerialNumber { get; set; }

        bool HasConnection { get; set; } = true;
        string ConnectionError { get; set; } = string.Empty;

        /// <summary>
        /// The voucher that SearchSerial last found and accepted. A completed search resets it to
        /// null when the lookup returns nothing or any validity check fails, so after such a search
        /// a non-null value means the serial passed those checks.
        /// </summary>
        VoucherDto? Serial { get; set; }

        /// <summary>
        /// True while SearchSerial holds its lock; OnValueConfirmed polls it every 100 ms before
        /// reading what the search set.
        /// </summary>
        private bool SearchRunning { get; set; } = false;
        private bool changing { get; set; } = false;
        private bool openened { get; set; } = false;

        public async Task<object> GetComponentData()
        {
            // A search runs only when no voucher has been resolved yet, reusing the serial stored
            // on Item. That search can itself raise ConfirmVoucher as a side effect.
            if (Serial is null)
            {
                Search = this.Item?.SerialNumber ?? string.Empty;

                await SearchSerial(Search);
            }

            if (Serial is not null && Item is not null)
            {
                // A new ItemDto is filled from Item, so the returned list holds a different object
                // from the one this component keeps changing. Its SerialNumber comes from the
                // resolved voucher.
                ItemDto dto = new();
                dto.CopyPropertiesFrom(Item);

                dto.SerialNumber = Serial.Serial;
                return await Task.FromResult(new List<ItemDto> { dto });
            }

            // A missing Item or an unresolved serial yields an empty list, not null.
            return await Task.FromResult(new List<ItemDto>());
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            // Vouchers must be loaded first, because the single-voucher shortcut below and the
            // later field lookups read it.
            await LoadItems();

            // With exactly one voucher item there is nothing to choose, so Item is created if
            // needed and bound to that item. With zero or several, Item stays as passed in.
            if (Vouchers.Count() == 1)
            {
                Item ??= new();

                Item.Id = Vouchers.FirstOrDefault()?.Id ?? "";
            }

            // The serial list is filtered by item code, so it is loaded only once an Id is known.
            if (!string.IsNullOrEmpty(Item?.Id))
            {
                await LoadSerialNumbers();
            }
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            if (firstRender)
            {
                // The reference to the text box is captured during render. This short wait runs
                // before the focus call, and only on the first render.
                await Task.Delay(50);

                if (SearchBoxManual is not null)
                {
                    await SearchBoxManual.Focus();
                }
            }
        }

        private async Task ItemChanged(string SelectedOption)
        {
            if (Item is null)
            {
                return;
            }

            Item.Id = SelectedOption;

            // Switching items invalidates the previous selection and serial, so both are cleared
            // before the list for the new code loads.
            SelectedSerialNumberDto.Clear();

            Item.SerialNumber = string.Empty;

            await LoadSerialNumbers();

            // The fields come from the Vouchers entry with the new Id. If no entry matches,
            // VoucherType becomes null through FirstOrDefault, and Name and VATRateId become empty
            // strings.
            Item.Type = "B";
            Item.VoucherType = Vouchers.Where(w => w.Id == Item.Id).Select(s => s.VoucherType).FirstOrDefault();
            Item.Name = Vouchers.Where(w => w.Id == Item.Id).Select(s => s.Name).FirstOrDefault() ?? "";
            Item.VATRateId = Vouchers.Where(w => w.Id == Item.Id).Select(s => s.VATRateId).FirstOrDefault() ?? "";

        }

        private async Task LoadItems()
        {
            var query = new GetVoucherListQuery();

            var response = await Mediator.Send(query);

            // Vouchers is replaced only when the response has at least one entry; a null or empty
            // response keeps the previous list.
            if (response != null && response.Data != null && response.Data.Any())
            {
                Vouchers.Clear();
                Vouchers.AddRange(response.Data);
            }
        }

        /// <summary>
        /// A tri-state cache. Null means "not checked", so IsValid runs its checks; true or false
        /// is returned as-is on later calls until a message box's custom action sets it back to
        /// null.
        /// </summary>
        private bool? IsVoucherValid { get; set; } = null;

        /// <summary>
        /// Checks run in a fixed order, and the first failure wins: missing Item, cached result,
        /// manual text pulled in and searched, empty serial, not issued, not sold, expired, already
        /// used, zero price. The not-issued, not-sold, expired and already-used rejections show a
        /// message box. A missing Item, an empty serial or a zero price fail silently.
        /// </summary>
        public async Task<bool> IsValid()
        {
            if (Item is null)
            {
                IsVoucherValid = false;

                return false;
            }

            if (IsVoucherValid.HasValue)
            {
                return IsVoucherValid.Value;
            }

            // Text in the manual box overrides whatever Item.SerialNumber held, and the search it
            // triggers can confirm the voucher before validation continues.
            if (!string.IsNullOrEmpty(SearchBoxManual?.Value))
            {
                Item.SerialNumber = SearchBoxManual.Value;

                await OnManualValueConfirmed(SearchBoxManual.Value);
            }

            try
            {
                if (string.IsNullOrEmpty(Item.SerialNumber))
                {
                    IsVoucherValid = false;

                    return false;
                }

                var query = new GetVoucherSerialQuery()
                {
                    Serial = Item.SerialNumber,
                };

                var response = await Mediator.Send(query);

                // A missing response, missing data or a null IssueDateTime all count as "not
                // issued".
                if (response == null || response.Data == null || response.Data.IssueDateTime == null)
                {
                    DialogService.ShowMessageBox(Common.GetCommonTextDataValidation(),
                                                 Loc.GetDialogsAddVoucherSerialNonissued(),
                                                 Common.GetButtonsbtnOk(),
                                                 null,
                                                 null,
                                                 b =>
                                                 {
                                                     b.ButtonType = SDialogButtonType.Ok;
                                                     // When this custom action runs, it clears the cache
                                                     // so the next IsValid call re-runs every check;
                                                     // otherwise the false verdict stored below would be
                                                     // returned from then on.
                                                     b.CustomAction = () =>
                                                     {
                                                         IsVoucherValid = null;
                                                         return Task.CompletedTask;
                                                     };
                                                 },
                                                 null,
                                                 null,
                                                 null,
                                                 o =>
                                                 {
                                                     o.EnterConfirms = true;
                                                 });

                    IsVoucherValid = false;

                    return false;
                }

                // Here a voucher counts as sold only when it has a SaleDateTime; the dates
                // themselves are checked in the next step.
                if (response.Data.SaleDateTime == null)
                {
                    DialogService.ShowMessageBox(Common.GetCommonTextDataValidation(),
                                                 Loc.GetDialogsAddVoucherSerialNotSold(),
                                                 Common.GetButtonsbtnOk(),
                                                 null,
                                                 null,
                                                 b =>
                                                 {
                                                     b.ButtonType = SDialogButtonType.Ok;
                                                     b.CustomAction = () =>
                                                     {
                                                         IsVoucherValid = null;
                                                         return Task.CompletedTask;
                                                     };
                                                 },
                                                 null,
                                                 null,
                                                 null,
                                                 o =>
                                                 {
                                                     o.EnterConfirms = true;
                                                 });

                    IsVoucherValid = false;

                    return false;
                }

                if (response.Data.SaleDateTime is not null)
                {
                    // The voucher is expired when its sale date plus ValidMonths falls on or
                    // before today. For example, a sale exactly 12 months ago with ValidMonths 12
                    // gives an end date of today, which is rejected here. AddMonths clamps to the
                    // month's end, so a sale on the 31st plus one month lands on the last day of a
                    // shorter month.
                    if (response.Data.SaleDateTime.Value.AddMonths(response.Data.ValidMonths).Date <= DateTime.Today.Date)
                    {
                        DialogService.ShowMessageBox(Common.GetCommonTextDataValidation(),
                                                     Loc.GetDialogsAddVoucherSerialExpired(),
                                                     Common.GetButtonsbtnOk(),
                                                     null,
                                                     null,
                                                     b =>
                                                     {
                                                         b.ButtonType = SDialogButtonType.Ok;
                                                         b.CustomAction = () =>
                                                         {
                                                             IsVoucherValid = null;
                                                             return Task.CompletedTask;
                                                         };
                                                     },
                                                     null,
                                                     null,
                                                     null,
                                                     o =>
                                                     {
                                                         o.EnterConfirms = true;
                                                     });

                        IsVoucherValid = false;

                        return false;
                    }
                }

                // A serial counts as used if any existing document line already carries it or the
                // server reports a usage date. The Items check stops the same voucher from being
                // added twice to one document.
                if (Items.Where(w => w.SerialNumber == Item.SerialNumber).Any() || response.Data.UsageDateTime.HasValue)
                {
                    DialogService.ShowMessageBox(Common.GetCommonTextDataValidation(),
                                                 Loc.GetDialogsAddVoucherSerialUsed(),
                                                 Common.GetButtonsbtnOk(),
                                                 null,
                                                 null,
                                                 b =>
                                                 {
                                                     b.ButtonType = SDialogButtonType.Ok;
                                                     b.CustomAction = () =>
                                                     {
                                                         IsVoucherValid = null;
                                                         return Task.CompletedTask;
                                                     };
                                                 },
                                                 null,
                                                 null,
                                                 null,
                                                 o =>
                                                 {
                                                     o.EnterConfirms = true;
                                                 });

                    IsVoucherValid = false;

                    return false;
                }

                // Price is filled by SearchSerial or OnSelectionChanged; a zero or null price
                // fails without any message.
                if (Item.Price == 0 || Item.Price == null)
                {
                    IsVoucherValid = false;

                    return false;
                }
            }
            catch (NoInternetAccessException)
            {
                // This message box sets no custom action, so the false verdict stored below stays
                // cached for later calls.
                DialogService.ShowMessageBox(Common.GetCommonTextDataValidation(),
                       Loc.GetExceptionAdminConnectionErrror(),
                       Common.GetButtonsbtnOk(),
                       null,
                       null,
                       b =>
                       {
                           b.ButtonType = SDialogButtonType.Ok;
                       },
                       null,
                       null,
                       null,
                       o =>
                       {
                           o.EnterConfirms = true;
                       });

                IsVoucherValid = false;

                return false;
            }

            // Reached only after every check passes. The result is cached, so repeated calls skip
            // the server.
            IsVoucherValid = true;

            return true;
        }

        private async Task LoadSerialNumbers()
        {
            if (Item is null) return;

            try
            {
                // The current serial text is sent as the filter, or an empty string when none is
                // set.
                var query = new GetVoucherSerialListQuery { Serial = Item.SerialNumber ?? string.Empty };
                var response = await Mediator.Send(query);

                if (response is not null && response.Data is not null)
                {
                    // Drops serials already used on document lines with the same item code. For
                    // example, if Items has lines for item "V1" with serials A and B and the
                    // response holds A, B and C, SerialNumbers becomes [C].
                    SerialNumbers = response.Data.Where(f => !Items.Where(a => a.ItemCode.Equals(Item.Id)).Select(s => s.SerialNumber).ToList().Contains(f.Serial)).ToList();

                    ValidSerialNumbers = SerialNumbers.Where(f => f.ItemCode.Equals(Item.Id)).ToList();
                }
                else
                {
                    // ValidSerialNumbers keeps its previous content on this path.
                    SerialNumbers = new List<VoucherDto>();
                }
            }
            catch (NoInternetAccessException ex)
            {
                // Only a connection failure is caught; it swaps the input for the error text on
                // the next render.
                HasConnection = false;

                ConnectionError = ex.Message;
            }
        }

        private Task OnSerialCodeSearch(string SearchQuery)
        {
            // Marks the search as non-manual before running the shared lookup.
            this.ManualEntry = false;

            return SearchSerial(SearchQuery);
        }

        private void OnManualSerialCodeSearch(string SearchQuery)
        {
            // Runs on each text change: it stores the text on ManualSearch and Item.SerialNumber
            // and flags manual entry, without querying. The lookup waits for Enter, IsValid or
            // GetComponentData.
            if (this.Item is null)
            {
                return;
            }

            ManualSearch = SearchQuery;

            this.Item.SerialNumber = SearchQuery;

            this.ManualEntry = true;
        }

        private void OnSearchChanged(string search)
        {
            this.Search = search;
        }

        /// <summary>
        /// A single-slot lock. WaitAsync(0) returns false at once when the lock is held, so a
        /// second confirm during a running one is dropped rather than queued.
        /// </summary>
        private readonly SemaphoreSlim _confirmLock = new(1, 1);

        private async Task OnValueConfirmed()
        {
            if (Item is null)
            {
                return;
            }

            // Returns before taking the lock, so an empty search never shows the loader.
            if (string.IsNullOrEmpty(Search))
            {
                return;
            }

            if (!await _confirmLock.WaitAsync(0))
            {
                return;
            }

            ISDialogReference loader = DialogService.ShowLoader();

            try
            {
                // Waits for a running SearchSerial to finish, so Item.Id and the serial fields are
                // read only after the search has set them.
                while (SearchRunning)
                {
                    await Task.Delay(100);
                }

                // A single matching serial is selected automatically; with zero or several, the
                // selection is left as it is.
                if (ValidSerialNumbers.Count == 1)
                {
                    SelectedSerialNumberDto.Add(ValidSerialNumbers.First());
                }

                // When an item is already chosen, the lookup is skipped and Item is confirmed as
                // it stands after a 500 ms pause.
                if (!string.IsNullOrEmpty(Item.Id))
                {
                    await Task.Delay(500);

                    await ConfirmVoucher.InvokeAsync(new DocumentVoucherAddModel<TItem>()
                    {
                        Item = Item,
                        Items = Items,
                        ManualEntry = ManualEntry,
                        UsageMode = true,
                    });

                    return;
                }

                // Without an item, the voucher is looked up by the Search text and its item code
                // is matched against Vouchers.
                var query = new GetVoucherSerialQuery()
                {
                    Serial = Search,
                };

                var response = await Mediator.Send(query);

                if (response is not null && response.Succeeded)
                {
                    VoucherDto? voucher = response.Data;

                    var itemDto = Vouchers.Where(f => voucher is not null && f.Id.Equals(voucher.ItemCode)).FirstOrDefault();

                    // If either the voucher or its Vouchers entry is missing, nothing is confirmed
                    // and the method only releases the lock and closes the loader.
                    if (voucher is not null && itemDto is not null)
                    {
                        this.Item.CopyPropertiesFrom(itemDto);
                        this.Item.SerialNumber = voucher.Serial;
                        this.Item.Price = voucher.Price;

                        await Task.Delay(500);

                        await ConfirmVoucher.InvokeAsync(new DocumentVoucherAddModel<TItem>()
                        {
                            Item = Item,
                            Items = Items,
                            ManualEntry = ManualEntry,
                            UsageMode = true
                        });
                    }
                }
            }
            finally
            {
                // Runs on every exit path, including the early return after confirming an already
                // chosen item.
                _confirmLock.Release();
                loader.Close();
            }
        }

        /// <summary>
        /// This handler is for the Enter key. It searches and, unless the search already
        /// confirmed a voucher, then confirms even if the search found nothing, so the receiver
        /// gets whatever state Item is in.
        /// </summary>
        private async Task OnManualValueConfirmed()
        {
            await OnManualValueConfirmed(SearchBoxManual?.Value);

            // Serial can also be non-null from an earlier search when this one was skipped because
            // another search held the lock.
            if (this.Item is null || Serial is not null)
            {
                return;
            }

            await ConfirmVoucher.InvokeAsync(new DocumentVoucherAddModel<TItem>()
            {
                Item = Item,
                Items = Items,
                ManualEntry = ManualEntry,
                UsageMode = true
            });
        }

        private Task OnManualValueConfirmed(string SearchQuery)
        {
            this.ManualEntry = true;

            // A null value from the text box is passed on as an empty string, which SearchSerial
            // then sends as the serial to look up.
            return SearchSerial(SearchQuery ?? string.Empty);
        }

        /// <summary>
        /// Same non-blocking pattern as _confirmLock: a search started while another runs returns
        /// immediately without querying.
        /// </summary>
        readonly SemaphoreSlim _searchLock = new(1, 1);

        private async Task SearchSerial(string SearchQuery)
        {
            if (Item is null)
            {
                return;
            }

            if (!await _searchLock.WaitAsync(0))
            {
                return; // another search is already running
            }

            ISDialogReference loader = DialogService.ShowLoader();

            try
            {
                SearchRunning = true;

                // Written before the query, so Item carries the searched text whether or not the
                // voucher is found.
                this.Item.SerialNumber = SearchQuery;

                var query = new GetVoucherSerialQuery()
                {
                    Serial = this.Item.SerialNumber,
                };

                var response = await Mediator.Send(query);

                if (response is not null && response.Data is not null)
                {
                    Serial = response.Data;

                    // Item.Id is taken from the voucher, so which branch runs below depends on
                    // whether that item code is empty.
                    this.Item.Id = response.Data.ItemCode;
                }
                else
                {
                    // On a miss, the pricing fields are reset, but Item.Id and SerialNumber keep
                    // their values, so a previously chosen item stays selected.
                    Serial = null;
                    this.Item.Type = "B";
                    this.Item.Price = 0;
                    this.Item.Name = "";
                    this.Item.VATRateId = "";
                }

                // Item.Id was just assigned from Serial.ItemCode, so this branch runs only when
                // the voucher carries no item code.
                if (string.IsNullOrEmpty(this.Item.Id) && Serial is not null)
                {
                    // Acceptance needs four things: issued on or before today, sold on or before
                    // today, sale date plus ValidMonths on or after today, and no usage date. For
                    // example, ValidMonths 6 and a sale six months ago today give an end date of
                    // today, which still passes here.
                    if (Serial.IssueDateTime.HasValue &&
                        Serial.IssueDateTime.Value.Date <= DateTime.Today.Date)
                    {
                        if (Serial.SaleDateTime.HasValue &&
                            Serial.SaleDateTime.Value.Date <= DateTime.Today.Date &&
                            Serial.SaleDateTime.Value.AddMonths(Serial.ValidMonths).Date >= DateTime.Today.Date)
                        {
                            if (!Serial.UsageDateTime.HasValue)
                            {
                                // Price comes from the voucher, while VoucherType, Name and
                                // VATRateId come from the Vouchers entry for its item code; a
                                // missing entry yields null and empty strings.
                                this.Item.Type = "B";
                                this.Item.Id = Serial.ItemCode;
                                this.Item.Price = Serial.Price;
                                this.Item.VoucherType = Vouchers.Where(w => w.Id == this.Item.Id).Select(s => s.VoucherType).FirstOrDefault();
                                this.Item.Name = Vouchers.Where(w => w.Id == this.Item.Id).Select(s => s.Name).FirstOrDefault() ?? "";
                                this.Item.VATRateId = Vouchers.Where(w => w.Id == this.Item.Id).Select(s => s.VATRateId).FirstOrDefault() ?? "";

                                await ConfirmVoucher.InvokeAsync(new DocumentVoucherAddModel<TItem>()
                                {
                                    Item = Item,
                                    Items = Items,
                                    ManualEntry = ManualEntry,
                                    UsageMode = true
                                });

                                // Cleared after confirming so the next serial starts from an empty
                                // value; the matching success path in the other branch leaves
                                // SerialNumber as searched.
                                this.Item.SerialNumber = string.Empty;
                            }
                            else
                            {
                                // Every rejection uses the same reset. Clearing Serial stops
                                // GetComponentData and the Enter handler from treating the voucher
                                // as resolved.
                                Serial = null;
                                this.Item.Type = "B";
                                this.Item.Price = 0;
                                this.Item.Name = "";
                                this.Item.VATRateId = "";
                            }
                        }
                        else
                        {
                            Serial = null;
                            this.Item.Type = "B";
                            this.Item.Price = 0;
                            this.Item.Name = "";
                            this.Item.VATRateId = "";
                        }
                    }
                    else
                    {
                        Serial = null;
                        this.Item.Type = "B";
                        this.Item.Price = 0;
                        this.Item.Name = "";
                        this.Item.VATRateId = "";
                    }
                }
                else if (Serial is not null)
                {
                    // Item.Id was assigned from Serial.ItemCode just above, so this compares the
                    // voucher with its own item code.
                    if (Serial.ItemCode == this.Item.Id)
                    {
                        if (Serial.IssueDateTime.HasValue &&
                        Serial.IssueDateTime.Value.Date <= DateTime.Today.Date)
                        {
                            if (Serial.SaleDateTime.HasValue &&
                                Serial.SaleDateTime.Value.Date <= DateTime.Today.Date &&
                                Serial.SaleDateTime.Value.AddMonths(Serial.ValidMonths).Date >= DateTime.Today.Date)
                            {
                                if (!Serial.UsageDateTime.HasValue)
                                {
                                    this.Item.Type = "B";
                                    this.Item.Price = Serial.Price;
                                    Item.VoucherType = Vouchers.Where(w => w.Id == this.Item.Id).Select(s => s.VoucherType).FirstOrDefault();
                                    Item.Name = Vouchers.Where(w => w.Id == this.Item.Id).Select(s => s.Name).FirstOrDefault() ?? "";
                                    Item.VATRateId = Vouchers.Where(w => w.Id == this.Item.Id).Select(s => s.VATRateId).FirstOrDefault() ?? "";

                                    // Unlike the branch for an empty item code, Item.SerialNumber
                                    // is still set after this confirm.
                                    await ConfirmVoucher.InvokeAsync(new DocumentVoucherAddModel<TItem>()
                                    {
                                        Item = Item,
                                        Items = Items,
                                        ManualEntry = ManualEntry,
                                        UsageMode = true
                                    });
                                }
                                else
                                {
                                    Serial = null;
                                    this.Item.Type = "B";
                                    this.Item.Price = 0;
                                    this.Item.Name = "";
                                    this.Item.VATRateId = "";
                                }
                            }
                            else
                            {
                                Serial = null;
                                this.Item.Type = "B";
                                this.Item.Price = 0;
                                this.Item.Name = "";
                                this.Item.VATRateId = "";
                            }
                        }
                        else
                        {
                            Serial = null;
                            this.Item.Type = "B";
                            this.Item.Price = 0;
                            this.Item.Name = "";
                            this.Item.VATRateId = "";
                        }
                    }
                    else
                    {
                        Serial = null;
                        this.Item.Type = "B";
                        this.Item.Price = 0;
                        this.Item.Name = "";
                        this.Item.VATRateId = "";
                    }
                }

                // This is set when the try completes or a connection failure is caught. If any
                // other exception is thrown, SearchRunning stays true and OnValueConfirmed keeps
                // polling.
                SearchRunning = false;
            }
            catch (NoInternetAccessException)
            {
                // Reset before the message is shown, so the polling loop in OnValueConfirmed can
                // exit.
                SearchRunning = false;

                DialogService.ShowMessageBox(Common.GetCommonTextDataValidation(),
                       Loc.GetExceptionAdminConnectionErrror(),
                       Common.GetButtonsbtnOk(),
                       null,
                       null,
                       b =>
                       {
                           b.ButtonType = SDialogButtonType.Ok;
                       },
                       null,
                       null,
                       null,
                       o =>
                       {
                           o.EnterConfirms = true;
                       });
            }
            finally
            {
                // Runs on every exit, so the loader closes and the lock is freed even when an
                // uncaught exception leaves the method.
                loader.Close();

                _searchLock.Release();
            }
        }

        private void OnSelectionChanged(IEnumerable<VoucherDto> selectedSerialNumbers)
        {
            // Only the first selected serial is applied, even when several are selected; the full
            // selection is still stored below.
            VoucherDto? serial = selectedSerialNumbers.FirstOrDefault();

            SelectedSerialNumberDto = selectedSerialNumbers.ToList();

            var itemDto = Vouchers.Where(w => this.Item is not null && w.Id == this.Item.Id).FirstOrDefault();

            if (Item is not null && itemDto is not null)
            {
                // Item is filled from its Vouchers entry even when the selection is empty, so Item
                // always reflects the chosen item's data whenever an entry exists.
                this.Item.CopyPropertiesFrom(itemDto);

                if (serial is not null)
                {
                    this.Item.CopyPropertiesFrom(itemDto);

                    // Serial number, type and price are set after the copy, so the values from the
                    // selected voucher replace anything the copy wrote to those fields.
                    this.Item.SerialNumber = serial.Serial;
                    this.Item.Type = "B";
                    this.Item.Price = serial.Price;
                }
            }
        }
    }
}
