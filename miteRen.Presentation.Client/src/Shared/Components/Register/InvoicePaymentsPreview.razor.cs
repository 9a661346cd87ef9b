/*
 * Shows an invoice's payments in a Telerik grid built directly through a render tree, and lets the
 * user add, edit and delete payments and optionally select one. Payments mirrors the
 * RegisterInvoicePayment entries of the cascaded InvoiceModel's document. For local, non-voided
 * invoices it also ends with an empty placeholder row that carries the Add button. OnParametersSet
 * rebuilds that list only when a different model instance arrives, so a parent that changes the
 * same instance calls Refresh. Add and edit open IssuedInvoiceEditPaymentDialogContent and are
 * refused for invoices with RegisterSynced set, while delete removes the grid row directly. On
 * Croatian invoices all three are refused unless the issue date is today, and each change is
 * reported to the parent through a matching EventCallback.
 */
using System.Collections.ObjectModel;
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Extensions;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Presentation.Client.Model.Register;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public class InvoicePaymentsPreview : ComponentBase, IDisposable
{
    [Inject] private ISDialogService DialogService { get; set; }
    [Inject] private CommonLocalizer CommonLoc { get; set; }
    [Inject] private ClientLocalizer Loc { get; set; }

    /// <summary>
    /// Holds the model instance last mirrored into Payments; OnParametersSet compares it by
    /// reference, so changes inside the same instance do not trigger a rebuild.
    /// </summary>
    private RegisterInvoiceViewModel LastInvoiceModel { get; set; }

    [Parameter] public string LeftRightBorderWidth { get; set; } = "5px";
    /// <summary>
    /// Must be set by the first render, because BuildGridColumns reads InvoiceModel.Document on
    /// every render.
    /// </summary>
    [CascadingParameter] public RegisterInvoiceViewModel InvoiceModel { get; set; }

    /// <summary>
    /// Grid data: the same RegisterInvoicePayment objects held in InvoiceModel.Document.Payments,
    /// in their order, plus an optional trailing placeholder with no Id. Editing an item therefore
    /// changes the document's payment too, but adding or removing items here leaves the document's
    /// list as it is.
    /// </summary>
    private ObservableCollection<RegisterInvoicePayment> Payments { get; set; } = new();

    /// <summary>
    /// Turns on single-row selection and the checkbox column; the checkbox column also requires a
    /// local, non-voided invoice.
    /// </summary>
    [Parameter] public bool AllowPaymentsSelection { get; set; }

    /// <summary>
    /// Carries the first selected row, or null once the selection is cleared, plus Payments.Count,
    /// which includes the placeholder when present: two payments and the placeholder report 3.
    /// </summary>
    [Parameter] public EventCallback<(RegisterInvoicePayment payment, int totalPayments)> SelectedPaymentsChanged { get; set; }

    /// <summary>
    /// Raised after an in-place edit, or after an added payment was merged into an existing line;
    /// Payments keeps the same items in both cases.
    /// </summary>
    [Parameter] public EventCallback OnPaymentsChanged { get; set; }

    /// <summary>
    /// Raised after the row was removed from Payments; InvoiceModel.Document.Payments is not
    /// changed by this component.
    /// </summary>
    [Parameter] public EventCallback<RegisterInvoicePayment> OnPaymentDeleted { get; set; }

    /// <summary>
    /// Raised after a new payment, with its InvoiceId set, was inserted into Payments.
    /// </summary>
    [Parameter] public EventCallback<RegisterInvoicePayment> OnPaymentAdded { get; set; }

    /// <summary>
    /// Row last reported by the grid's selection; it is passed back to the grid on every render as
    /// the single SelectedItems entry.
    /// </summary>
    private RegisterInvoicePayment SelectedPayment { get; set; }

    // Payments grid followed by its styles
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers here and in the cell builders are distinct constants so the render-tree
        // diff can match frames between renders; keep them unique and unchanged when adding
        // frames.
        builder.OpenComponent<TelerikGrid<RegisterInvoicePayment>>(0);
        builder.AddComponentParameter(1, "Class", "invoicePayments");
        builder.AddComponentParameter(2, "RowHeight", 50m);
        builder.AddComponentParameter(3, "Data", Payments);
        // Single selection is enabled only when payments selection is allowed, so the checkbox
        // column can raise SelectedItemsChanged.
        builder.AddComponentParameter(4, "SelectionMode", AllowPaymentsSelection ? GridSelectionMode.Single : GridSelectionMode.None);
        builder.AddComponentParameter(5, "SelectedItems", new List<RegisterInvoicePayment> { SelectedPayment });
        // The grid reports its selection here; the handler keeps the first item and forwards it to
        // the parent.
        builder.AddComponentParameter(6, "SelectedItemsChanged",
            EventCallback.Factory.Create<IEnumerable<RegisterInvoicePayment>>(this, OnSelectedPaymentChanged));
        builder.AddComponentParameter(7, "GridColumns", (RenderFragment)BuildGridColumns);
        builder.CloseComponent();

        // Raw style markup emitted after the grid on each render; the invoicePayments, hRight and
        // PaymentHeader classes used by the grid, headers and cells are defined here.
        builder.AddMarkupContent(54, """
            <style>
                .invoicePayments {
                    max-height: 100%;
                    height: 100%;
                    border-style: none;
                }

                .k-grid .k-alt, .k-grid-header {
                    background-color: #FCFCFC;
                }

                .hCenter {
                    text-align: center !important;
                    vertical-align: middle;
                    height: 100% !important;
                }

                .hRight {
                    text-align: right !important;
                    vertical-align: middle;
                }

                table {
                    font-family: "Open Sans";
                    border-collapse: collapse;
                    border: none;
                    width: 100%;
                    background-color: white;
                }

                .invoicePayments th {
                    background: #FCFCFC 0% 0% no-repeat padding-box;
                    text-align: left;
                    font: normal normal 600 14px/19px Open Sans;
                    letter-spacing: 0px;
                    color: #121212;
                    opacity: 1;
                }

                .invoicePayments td {
                    background-color: white;
                    font-size: 14px;
                    font: normal normal normal 14px/19px Open Sans;
                    letter-spacing: 0px;
                    color: #121212;
                }

                .tcolumn {
                    flex: 33.33%;
                    text-align: center;
                    margin: 0px;
                    align-self: center;
                }

                .tcontainer {
                    display: flex;
                }

                .iconDeleteColor {
                    color: red !important;
                    padding: 0px;
                }

                    .iconDeleteColor .k-icon {
                        font-size: 24px;
                    }

                .iconRedColor {
                    color: red !important;
                }

                .iconBlueColor {
                    color: #0072BC !important;
                }

                .iconRedColor .k-icon {
                    font-size: 22px;
                }

                .iconBlueColor .k-icon {
                    font-size: 22px;
                }

                th.PaymentHeader:hover, th.PaymentHeader:active {
                    border-right-color: unset;
                    border-right-style: unset;
                    border-right-width: unset;
                }
            </style>
            """);
    }

    // Columns of the payments grid
    private void BuildGridColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<GridColumn>(8);
        builder.AddComponentParameter(9, "Field", "PaymentMethod");
        builder.AddComponentParameter(10, "Title", Loc.GetRegisterPaymentMethodsMethod());
        builder.AddComponentParameter(11, "HeaderClass", "PaymentHeader");
        // Each template receives the row as object and casts it to RegisterInvoicePayment, which
        // holds because the grid's Data is Payments.
        builder.AddAttribute(12, "Template",
            (RenderFragment<object>)(context => cellBuilder => BuildPaymentMethodCell(cellBuilder, (RegisterInvoicePayment)context)));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(24);
        builder.AddComponentParameter(25, "Width", "120px");
        builder.AddComponentParameter(26, "Field", "Amount");
        builder.AddComponentParameter(27, "Title", Loc.GetRegisterPaymentMethodsAmount());
        // hRight aligns the header with the right-aligned amount cells.
        builder.AddComponentParameter(28, "HeaderClass", "hRight PaymentHeader");
        builder.AddAttribute(29, "Template",
            (RenderFragment<object>)(context => cellBuilder => BuildAmountCell(cellBuilder, (RegisterInvoicePayment)context)));
        builder.CloseComponent();

        // Same condition RefreshInvoicePayments uses for the placeholder row, so only local,
        // non-voided invoices get the command buttons and the Add row; other invoices are
        // read-only here.
        if (InvoiceModel.Document.InvoiceSource == InvoiceSource.Local && InvoiceModel.Document.VoidStatus != InvoiceVoidStatus.Voided)
        {
            builder.OpenComponent<GridCommandColumn>(33);
            builder.AddComponentParameter(34, "Width", "120px");
            builder.AddComponentParameter(35, "HeaderClass", "PaymentHeader");
            builder.AddAttribute(36, "ChildContent",
                (RenderFragment<object>)(context => cellBuilder => BuildCommandCell(cellBuilder, (RegisterInvoicePayment)context)));
            builder.CloseComponent();

            if (AllowPaymentsSelection)
            {
                builder.OpenComponent<GridCheckboxColumn>(50);
                builder.AddComponentParameter(51, "Width", "50px");
                // Select-all is off because the grid runs in single selection mode.
                builder.AddComponentParameter(52, "SelectAll", false);
                builder.CloseComponent();
            }
        }
    }

    // Payment method name, or the add button on the empty line
    private void BuildPaymentMethodCell(RenderTreeBuilder builder, RegisterInvoicePayment payment)
    {
        // Rows with an Id are real payments; the placeholder created in RefreshInvoicePayments has
        // none and shows the Add button instead.
        if (!string.IsNullOrEmpty(payment.Id))
        {
            builder.OpenElement(13, "span");
            builder.AddAttribute(14, "class", "btnItemName");
            // Lines with AutoPayments 0 show only the method name; any other value also shows the
            // transaction id.
            if (payment.AutoPayments == 0)
            {
                // Prefers the resolved method object's Name and falls back to the raw
                // PaymentMethod string.
                if (payment.PaymentMethodObj is not null)
                    builder.AddContent(15, payment.PaymentMethodObj.Name);
                else
                    builder.AddContent(16, payment.PaymentMethod);
            }
            else
            {
                string name = payment.PaymentMethodObj is not null ? payment.PaymentMethodObj.Name : payment.PaymentMethod;
                // A method named Card with TransactionId 4711 becomes "Card (POS - 4711)"; a null
                // TransactionId leaves "Card (POS - )".
                name = name + " (POS - " + payment.TransactionId + ")";
                builder.AddContent(17, name);
            }
            builder.CloseElement();
            return;
        }

        // This button is only in the placeholder row, so Payments already ends with that row when
        // OnAddClicked runs.
        builder.OpenComponent<SWhiteButton>(18);
        builder.AddComponentParameter(19, "Title", CommonLoc.GetCommonTextAdd());
        builder.AddComponentParameter(20, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnAddClicked));
        builder.AddAttribute(21, "ChildContent", (RenderFragment)(contentBuilder => contentBuilder.AddContent(22, CommonLoc.GetCommonTextAdd())));
        builder.CloseComponent();
    }

    // Formatted payment amount
    private void BuildAmountCell(RenderTreeBuilder builder, RegisterInvoicePayment payment)
    {
        builder.OpenElement(30, "div");
        builder.AddAttribute(31, "class", "hRight");
        // The placeholder row gets an empty right-aligned div.
        if (!string.IsNullOrEmpty(payment.Id))
        {
            // GetValueOrDefault shows a null Amount as 0; with SummaryNumberOfDecimals 2, 1234.5
            // becomes "1,234.50" under an en-US culture, followed by a space and
            // InvoiceModel.Currency.
            builder.AddContent(32, payment.Amount.GetValueOrDefault().ToString($"n{InvoiceModel.SummaryNumberOfDecimals}") + " " + InvoiceModel.Currency);
        }
        builder.CloseElement();
    }

    // Edit and delete buttons
    private void BuildCommandCell(RenderTreeBuilder builder, RegisterInvoicePayment payment)
    {
        // No buttons for the placeholder or for lines with AutoPayments 1; lines with other
        // non-zero AutoPayments values still get both buttons.
        if (!string.IsNullOrEmpty(payment.Id) && payment.AutoPayments != 1)
        {
            // The grid passes the clicked row to the handlers as args.Item.
            builder.OpenComponent<GridCommandButton>(37);
            builder.AddComponentParameter(38, "Command", "TestCommand");
            builder.AddComponentParameter(39, "ShowInEdit", false);
            builder.AddComponentParameter(40, "OnClick", EventCallback.Factory.Create<GridCommandEventArgs>(this, OnEditPaymentClicked));
            builder.AddAttribute(41, "ChildContent", (RenderFragment)(contentBuilder =>
                contentBuilder.AddMarkupContent(42, "<img src=\"_content/miteRen.Common.UI/ico/hover.svg\">")));
            builder.CloseComponent();

            builder.OpenComponent<GridCommandButton>(44);
            builder.AddComponentParameter(45, "Command", "TestCommand");
            builder.AddComponentParameter(46, "ShowInEdit", false);
            builder.AddComponentParameter(47, "OnClick", EventCallback.Factory.Create<GridCommandEventArgs>(this, OnDeletePaymentClicked));
            builder.AddAttribute(48, "ChildContent", (RenderFragment)(contentBuilder =>
                contentBuilder.AddMarkupContent(49, "<img src=\"_content/miteRen.Common.UI/ico/delete-red.svg\">")));
            builder.CloseComponent();
        }
    }

    // Called when selection of payments has changed
    protected Task OnSelectedPaymentChanged(IEnumerable<RegisterInvoicePayment> selected)
    {
        // An empty selection yields null, which is also kept and sent back to the grid as the
        // selected row.
        SelectedPayment = selected.FirstOrDefault();
        return SelectedPaymentsChanged.InvokeAsync((SelectedPayment, Payments.Count));
    }

    // Parameters have changed
    protected override void OnParametersSet()
    {
        base.OnParametersSet();

        // A new model instance rebuilds Payments; the same instance with changed payments needs an
        // explicit Refresh.
        if (LastInvoiceModel != InvoiceModel)
        {
            LastInvoiceModel = InvoiceModel;
            RefreshInvoicePayments();
        }
    }

    // Refresh Payments displayed in UI.
    protected void RefreshInvoicePayments()
    {
        // Rebuilt from the document each time, so rows removed or inserted only in Payments are
        // replaced by the document's current list.
        Payments.Clear();

        foreach (InvoicePaymentDto payment in InvoiceModel.Document.Payments)
        {
            // Entries of other InvoicePaymentDto types are skipped and not shown.
            if (payment is RegisterInvoicePayment registerInvoicePayment)
                Payments.Add(registerInvoicePayment);
        }

        // Add new empty line
        if (InvoiceModel.Document.InvoiceSource == InvoiceSource.Local && InvoiceModel.Document.VoidStatus != InvoiceVoidStatus.Voided)
        {
            // Trailing placeholder with no Id: the cell builders render it as the Add row, and
            // OnAddClicked inserts new payments just before it.
            Payments.Add(new RegisterInvoicePayment());
        }
    }

    // Invoice payments changed
    private void RegisterInvoiceViewModel_OnInvoicePaymentsChanged(object? sender, RegisterInvoiceViewModel e)
    {
        RefreshInvoicePayments();
    }

    // Dispose resources
    void IDisposable.Dispose()
    {
    }

    // Called when edit clicked
    public async Task OnEditPaymentClicked(GridCommandEventArgs args)
    {
        // Without a dialog service the click does nothing.
        if (DialogService is not null)
        {
            // on fiscalized invoices -> edit allowed only on day of issue of the invoice
            if (InvoiceModel.Country == Country.Croatia)
            {
                DateTime? documentDateTime = InvoiceModel.Document.IssueDateTime;
                // A missing IssueDateTime becomes DateTime.MinValue, which never matches today, so
                // such invoices are refused as well; today comes from the local clock.
                if ((documentDateTime ?? DateTime.MinValue).Date != DateTime.Today)
                {
                    await DialogService.ShowMessageBox(CommonLoc.GetCommonTextError(), Loc.GetDeliveryNotesIssuedPaymentChangeError(), "OK");
                    return;
                }
            }

            // No invoiceNumber -> edit normally. Else edit is done in IssuedInvoicePrint page
            if (InvoiceModel.Document.RegisterSynced is null)
            {
                // Declared before the lambda and assigned when Show returns, so the remainder
                // button reaches the dialog content through the captured variable.
                ISDialogReference? dialogReference = null;
                Func<Task> OnRemainderAction = async () =>
                {
                    if (dialogReference?.DialogContentInstance is IssuedInvoiceEditPaymentDialogContent content)
                    {
                        await content.OnRemainingClicked();
                    }
                };

                // The clicked row is the same object held in Payments and Document.Payments, so
                // copying the dialog's values onto it updates both.
                RegisterInvoicePayment itemToEdit = (RegisterInvoicePayment)args.Item;
                
                // Edit Payment - sum in Amount box can't exceed totalInvoiceAmount subtracted by sum of amounts in other payments
                dialogReference = DialogService.Show<IssuedInvoiceEditPaymentDialogContent>(Loc.GetInvoicesEditPayment(),
                    p =>
                    {
                        p.Add("Currency", InvoiceModel.Currency);
                        // Unpaid remainder: TotalPayment minus the sum of all document payments,
                        // for example 100 - (30 + 20) = 50.
                        p.Add("RemainingValue",
                            (InvoiceModel.Document.TotalPayment ?? 0) - (InvoiceModel.Document.Payments
                                .Sum(s => s.Amount) ?? 0));
                        p.Add("ItemToEdit", itemToEdit);
                        p.Add("TotalAmount", InvoiceModel.Document.TotalAmount ?? 0);
                        // Sum of every document payment except the edited one, matched by Id: with
                        // payments of 30 (edited) and 20 this is 20.
                        p.Add("AllOtherPaymentsSum", InvoiceModel.Document.Payments.Where(f => !f.Id.Equals(itemToEdit.Id)).Sum(s => s.Amount) ?? 0);
                    }, p =>
                    {
                        p.AddConfirmButton();
                        // Asks the dialog content to fill in the remainder; PreventClose and
                        // Submit false keep the dialog open so the user can still confirm or
                        // cancel.
                        p.AddCustomFooterButton(button =>
                        {
                            button.Text = Loc.GetInvoicesPaymentsEnterRemainder();
                            button.PreventSubmit = true;
                            button.Submit = false;
                            button.PreventClose = true;
                            button.CustomAction = OnRemainderAction;
                        });
                        p.AddCancelButton();
                    });

                // Waits until the dialog closes; the result is applied only for a non-cancelled
                // Confirm that returned data.
                SDialogResult? result = await dialogReference.Result;

                if (result is not null && !result.Cancelled)
                {
                    if (result.BtnId?.ButtonId == SDialogButtonId.Confirm)
                    {
                        if (result.Data is not null)
                        {
                            RegisterInvoicePayment payment = (RegisterInvoicePayment)result.Data;

                            // Only Amount, PaymentMethod and PaymentMethodObj are copied, so the
                            // row keeps its Id and all other values.
                            itemToEdit.Amount = payment.Amount;
                            itemToEdit.PaymentMethod = payment.PaymentMethod;
                            itemToEdit.PaymentMethodObj = payment.PaymentMethodObj;

                            // No row was added or removed, so the parent learns of the edit only
                            // through OnPaymentsChanged.
                            await OnPaymentsChanged.InvokeAsync();
                        }

                    }
                }
            }
            else
            {
                // The message for invoices with RegisterSynced set includes the invoice's
                // RegisterNumber.
                await DialogService.ShowMessageBox(Loc.GetDeliveryNotesIssuedPayments(),
                    Loc.GetDeliveryNotesIssuedPaymentsCannotBeEdited(InvoiceModel.Document.RegisterNumber), "OK");
            }
        }
    }

    // Called when delete clicked
    public async Task OnDeletePaymentClicked(GridCommandEventArgs args)
    {
        // Same issue-day rule as editing; after it passes, the row is removed without a further
        // dialog.
        if (InvoiceModel.Country == Country.Croatia)
        {
            DateTime? documentDateTime = InvoiceModel.Document.IssueDateTime;
            if ((documentDateTime ?? DateTime.MinValue).Date != DateTime.Today)
            {
                await DialogService.ShowMessageBox(CommonLoc.GetCommonTextError(), Loc.GetDeliveryNotesIssuedPaymentChangeError(), "OK");
                return;
            }
        }

        // Removes the row from the grid list only; InvoiceModel.Document.Payments is not changed
        // here.
        Payments.Remove((RegisterInvoicePayment)args.Item);

        await OnPaymentDeleted.InvokeAsync((RegisterInvoicePayment)args.Item);
    }


    // Called when add button clicked
    public async Task OnAddClicked()
    {
        if (DialogService is not null)
        {
            if (InvoiceModel.Country == Country.Croatia)
            {
                DateTime? documentDateTime = InvoiceModel.Document.IssueDateTime;
                if ((documentDateTime ?? DateTime.MinValue).Date != DateTime.Today)
                {
                    await DialogService.ShowMessageBox(CommonLoc.GetCommonTextError(), Loc.GetDeliveryNotesIssuedPaymentChangeError(), "OK");
                    return;
                }
            }

            // no reference to register -> add payments normally. else payment adding is done in IssuedInvoicePrint page
            if (InvoiceModel.Document.RegisterSynced is null)
            {
                // Captured by the remainder lambda in the same way as in OnEditPaymentClicked.
                ISDialogReference? dialogReference = null;
                Func<Task> OnRemainderAction = async () =>
                {
                    if (dialogReference?.DialogContentInstance is IssuedInvoiceEditPaymentDialogContent content)
                    {
                        await content.OnRemainingClicked();
                    }
                };

                dialogReference =
                    DialogService.Show<IssuedInvoiceEditPaymentDialogContent>(Loc.GetInvoicesEditPayment(),
                        p =>
                        {
                            p.Add("Currency", InvoiceModel.Currency);
                            // Same remainder calculation as in the edit dialog.
                            p.Add("RemainingValue",
                                (InvoiceModel.Document.TotalPayment ?? 0) - (InvoiceModel.Document.Payments
                                    .Sum(s => s.Amount) ?? 0));
                            p.Add("TotalAmount", InvoiceModel.Document.TotalAmount ?? 0);
                            // The new payment is not in the document yet, so every existing
                            // payment counts as another payment.
                            p.Add("AllOtherPaymentsSum", InvoiceModel.Document.Payments.Sum(s => s.Amount) ?? 0);
                        }, p =>
                        {
                            p.AddConfirmButton();
                            p.AddCustomFooterButton(button =>
                            {
                                button.Text = Loc.GetInvoicesPaymentsEnterRemainder();
                                button.PreventSubmit = true;
                                button.Submit = false;
                                button.PreventClose = true;
                                button.CustomAction = OnRemainderAction;
                            });
                            p.AddCancelButton();
                            // Unlike the edit dialog, this one sets a 500px minimum width.
                            p.MinWidth = "500px";
                        });

                SDialogResult? result = await dialogReference.Result;

                if (result is not null && !result.Cancelled)
                {
                    if (result.BtnId?.ButtonId == SDialogButtonId.Confirm)
                    {
                        if (result.Data is not null)
                        {
                            RegisterInvoicePayment payment = (RegisterInvoicePayment)result.Data;

                            // check if a non-terminal line of same payment method already exists. If it exists, just increase amount
                            RegisterInvoicePayment existingPayment =
                                Payments.Where(f => f.AutoPayments == 0 && f.PaymentMethod.Equals(payment.PaymentMethod)).FirstOrDefault();

                            // Only AutoPayments 0 lines with exactly the same PaymentMethod string
                            // match: adding 5 as cash when a cash line of 10 exists leaves one
                            // cash line of 15.
                            if (existingPayment is not null)
                            {
                                // Merging into an existing line only changes its Amount:
                                // OnPaymentAdded is not raised and Payments is not changed, so the
                                // parent is told through OnPaymentsChanged.
                                existingPayment.Amount = existingPayment.Amount + payment.Amount;

                                await OnPaymentsChanged.InvokeAsync();
                            }
                            else 
                            {
                                // Inserted at Count - 1 so the placeholder stays last: with two
                                // payments and the placeholder, Count is 3 and the new line takes
                                // index 2.
                                payment.InvoiceId = InvoiceModel.Document.Id;
                                // new payment -> add to payments on second last place (in case there are some payments already)
                                Payments.Insert(Payments.Count - 1, payment);

                                // The new object is the dialog's result; it is now in Payments but
                                // not in Document.Payments.
                                await OnPaymentAdded.InvokeAsync(payment);
                            }
                        }
                    }
                }
            }
            else
            {
                // The same message as for editing, naming the invoice's RegisterNumber.
                await DialogService.ShowMessageBox(Loc.GetDeliveryNotesIssuedPayments(),
                    Loc.GetDeliveryNotesIssuedPaymentsCannotBeEdited(InvoiceModel.Document.RegisterNumber), "OK");
            }
        }
    }

    // Refresh
    public void Refresh()
    {
        // Used by parents that changed the payments of the same InvoiceModel instance, which
        // OnParametersSet does not detect; it only rebuilds the list and does not itself request a
        // render.
        RefreshInvoicePayments();
    }
}
