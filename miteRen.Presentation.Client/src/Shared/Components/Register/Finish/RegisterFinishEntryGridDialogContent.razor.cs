/*
 * Shows the current register's entries in a paged, sortable grid grouped by date with the newest
 * dates first, and lets the user view an entry's invoices, export an entry to PDF or record a new
 * expense. On initialization the register comes from the parameters loader, and its entries are
 * fetched through the mediator into GridData. BuildRenderTree builds the grid by hand, and helper
 * methods render its toolbar, columns and per-row command cells. The PDF export builds the
 * document bytes and hands them to the parent through the PrintPDF callback; it does not print
 * them itself. Entering an expense reloads the grid only when the insert command reports success.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.DTOs;
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;
using miteRen.Common.Localization.Services;
using miteRen.Common.Models;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Core.Application.Client.Features.PosHardware.Queries;
using miteRen.Core.Application.Client.Features.Register.Commands;
using miteRen.Core.Application.Client.Services;
using miteRen.Presentation.Client.Model;
using miteRen.Presentation.Client.Services;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.DataSource;
using Telerik.FontIcons;
using PrintPDFModel = miteRen.Presentation.Client.Model.PrintPDFModel;

namespace miteRen.Presentation.Client.Shared.Components.Register.Finish;

/// <summary>
/// Represents a grid dialog content for managing register entries.
/// </summary>
/// <remarks>This component displays a grid of register entries, including their dates, input and output amounts,
/// and associated warehouse information. It provides functionality for viewing, grouping, and exporting register entry
/// data to PDF. The grid supports grouping by date and retrieves the current register's entries from the parameters
/// loader.</remarks>
public class RegisterFinishEntryGridDialogContent : ComponentBase
{
    #region Parameters

    /// <summary>
    /// Gets or sets the callback method invoked when a PDF is generated for printing.
    /// </summary>
    [Parameter] 
    public EventCallback<PrintPDFModel> PrintPDF { get; set; }

    #endregion Parameters

    /// <summary>
    /// Gets or sets the toast notification service.
    /// </summary>
    [Inject] 
    private IToastService ToastService { get; set; } = null!;

    /// <summary>
    /// Gets or sets the parameter loader.
    /// </summary>
    [Inject] 
    private ICommonParametersLoader ParametersLoader { get; set; } = null!;
        
    /// <summary>
    /// Gets or sets the dialog service.
    /// </summary>
    [Inject] 
    private ISDialogService DialogService { get; set; } = null!;

    /// <summary>
    /// Gets or sets the application context.
    /// </summary>
    [Inject]
    private IPosAppContext AppContext { get; set; } = null!;

    /// <summary>
    /// Gets or sets the mediator.
    /// </summary>
    [Inject] 
    private IMediator Mediator { get; set; } = null!;

    /// <summary>
    /// Gets or sets the enum localizer.
    /// </summary>
    [Inject] 
    private EnumLocalizer EnumLocalizer { get; set; } = null!;

    /// <summary>
    /// Gets or sets the localizer.
    /// </summary>
    [Inject] 
    private ClientLocalizer Loc { get; set; } = null!;

    /// <summary>
    /// Gets the telerik grid instance.
    /// </summary>
    private TelerikGrid<RegisterEntryDto>? Grid { get; set; }

    /// <summary>
    /// Gets or sets the grid data.
    /// </summary>
    public List<RegisterEntryDto> GridData { get; set; } = [];

    /// <summary>
    /// Gets or sets the current register info.
    /// </summary>
    private RegisterInfoDto? Register { get; set; }

    /// <summary>
    /// Maps each entry type to its localized display text; it is filled in OnInitializedAsync and
    /// stays empty until then, so the Type column renders blank text for any entry type that has no
    /// key here.
    /// </summary>
    private Dictionary<Common.Enumerations.RegisterEntryType, string> LocalizedRegisterEntryType = [];

    /// <summary>
    /// Builds the grid with its toolbar and columns.
    /// </summary>
    /// <param name="builder">The render tree builder.</param>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers 0 to 12 are fixed literals so Blazor can diff the grid across renders;
        // the columns and toolbar are passed in as separate render fragments.
        builder.OpenComponent<TelerikGrid<RegisterEntryDto>>(0);
        builder.AddComponentParameter(1, "Data", GridData);
        builder.AddComponentParameter(2, "Height", "500px");
        // OnStateInit lets OnGridStateInit set the initial date grouping before the grid first
        // binds its data.
        builder.AddComponentParameter(3, "OnStateInit", EventCallback.Factory.Create<GridStateEventArgs<RegisterEntryDto>>(this, OnGridStateInit));
        builder.AddComponentParameter(4, "Pageable", true);
        builder.AddComponentParameter(5, "PageSize", 50);
        builder.AddComponentParameter(6, "Sortable", true);
        // Groupable is false, so the user cannot regroup by dragging columns; the date grouping
        // comes only from the state set in OnGridStateInit.
        builder.AddComponentParameter(7, "Groupable", false);
        builder.AddComponentParameter(8, "FilterMode", GridFilterMode.None);
        builder.AddComponentParameter(9, "SelectionMode", GridSelectionMode.None);
        builder.AddComponentParameter(10, "GridToolBarTemplate", (RenderFragment)RenderToolBar);
        builder.AddComponentParameter(11, "GridColumns", (RenderFragment)RenderColumns);
        // Captures the grid instance so LoadEntries can call Rebind; it is null until the grid has
        // rendered once, which is why callers use Grid?.
        builder.AddComponentReferenceCapture(12, component => Grid = (TelerikGrid<RegisterEntryDto>)component);
        builder.CloseComponent();

        // Emitted after the grid on every render; these classes style the command-cell buttons and
        // the spacers around the toolbar button.
        builder.AddMarkupContent(13,
            "<style>\n" +
            "    .btn-view {\n" +
            "        width: 30px !important;\n" +
            "        padding-left: 5px !important;\n" +
            "    }\n\n" +
            "    .button-grid {\n" +
            "        display: grid;\n" +
            "        grid-auto-flow: column;\n" +
            "    }\n\n" +
            "    .grid-button {\n" +
            "        width: 34px;\n" +
            "        height: 30px;\n" +
            "    }\n\n" +
            "    .expense-vertical-spacer {\n" +
            "        height: 20px;\n" +
            "    }\n" +
            "</style>");
    }

    /// <summary>
    /// Renders the grid toolbar with the expense enter button.
    /// </summary>
    /// <param name="builder">The render tree builder.</param>
    private void RenderToolBar(RenderTreeBuilder builder)
    {
        // Spacer divs above and below the button keep the expense button apart from the grid
        // edges.
        builder.AddMarkupContent(0, "<div class=\"expense-vertical-spacer\"></div>");
        builder.OpenComponent<SPrimaryButton>(1);
        builder.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, EnterExpense));
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(content => content.AddContent(0, Loc.GetRegisterFinishEnterExpense())));
        builder.CloseComponent();
        builder.AddMarkupContent(4, "<div class=\"expense-vertical-spacer\"></div>");
    }

    /// <summary>
    /// Renders the grid columns.
    /// </summary>
    /// <param name="builder">The render tree builder.</param>
    private void RenderColumns(RenderTreeBuilder builder)
    {
        // The command column has no field and an empty title; each row's cell content comes from
        // RenderCommandCell, with the row item cast to RegisterEntryDto.
        builder.OpenComponent<GridCommandColumn>(0);
        builder.AddComponentParameter(1, "Width", "100px");
        builder.AddComponentParameter(2, "Title", "");
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment<object>)(context => cell => RenderCommandCell(cell, (RegisterEntryDto)context)));
        builder.CloseComponent();

        // Outer sequence numbers step by 10 (10, 20, 30...) and stay clear of 0 and 50, which the
        // command and date columns use directly; AddColumn wraps each column in a region so its
        // inner numbers can start again at 0.
        AddColumn(builder, 10, "50px", "Number", Loc.GetRegisterFinishGridFieldsNumber());

        AddColumn(builder, 20, "60px", "Year", Loc.GetRegisterFinishGridFieldsYear());

        AddColumn(builder, 30, "70px", "Type", Loc.GetRegisterFinishGridFieldsType(), context => cell =>
        {
            RegisterEntryDto entry = (RegisterEntryDto)context;
            string? text = null;
            // TryGetValue leaves text null when the type has no localized entry, and found then
            // selects an empty string instead.
            bool found = LocalizedRegisterEntryType?.TryGetValue(entry.Type, out text) ?? false;

            cell.OpenElement(0, "span");
            cell.AddContent(1, found ? text : string.Empty);
            cell.CloseElement();
        });

        AddColumn(builder, 40, "150px", "RegisterId", Loc.GetRegisterFinishGridFieldsRegisterId(), context => cell =>
        {
            RegisterEntryDto entry = (RegisterEntryDto)context;

            cell.OpenElement(0, "span");
            // Renders as "(id) name"; if RegisterName is null the output still keeps the
            // parenthesized id followed by a space.
            cell.AddContent(1, "(" + entry.RegisterId + ") " + entry.RegisterName);
            cell.CloseElement();
        });

        // The date column is built inline rather than through AddColumn because it needs both a
        // group header template and a cell template.
        builder.OpenComponent<GridColumn>(50);
        builder.AddComponentParameter(51, "Width", "100px");
        builder.AddComponentParameter(52, "Field", "Date");
        builder.AddComponentParameter(53, "Title", Loc.GetRegisterFinishGridFieldsDate());
        // Hidden from view, but it still exists so the date grouping set in OnGridStateInit has a
        // column to group by.
        builder.AddComponentParameter(54, "Visible", (bool?)false);
        builder.AddComponentParameter(55, "GroupHeaderTemplate", (RenderFragment<GridGroupHeaderTemplateContext>)(context => header =>
        {
            // The group value is cast as a nullable DateTime; a null or non-date value falls back
            // to DateTime's default, so that group header would show the minimum date in short
            // form.
            DateTime? date = context.Value as DateTime?;

            header.OpenElement(0, "span");
            header.AddContent(1, date.GetValueOrDefault().ToShortDateString());
            header.CloseElement();
        }));
        builder.AddComponentParameter(56, "Template", (RenderFragment<object>)(context => cell =>
        {
            RegisterEntryDto entry = (RegisterEntryDto)context;

            cell.OpenElement(0, "span");
            // Short date format follows the current culture; a missing Date likewise shows the
            // default DateTime value.
            cell.AddContent(1, entry.Date.GetValueOrDefault().ToShortDateString());
            cell.CloseElement();
        }));
        builder.CloseComponent();

        AddColumn(builder, 60, "175px", "Note", Loc.GetRegisterFinishGridFieldsNote(), context => cell =>
        {
            RegisterEntryDto entry = (RegisterEntryDto)context;

            cell.OpenElement(0, "span");
            // When an expense name exists the cell reads "(expense name) note"; otherwise it shows
            // just the note, or an empty string if the note is null.
            cell.AddContent(1, !string.IsNullOrEmpty(entry.ExpenseName) ? "(" + entry.ExpenseName + ") " + entry.Note : entry.Note ?? "");
            cell.CloseElement();
        });

        AddColumn(builder, 70, "150px", "WarehouseCode", Loc.GetRegisterFinishGridFieldsWarehouse(), context => cell =>
        {
            RegisterEntryDto entry = (RegisterEntryDto)context;

            cell.OpenElement(0, "span");
            cell.AddContent(1, "(" + entry.WarehouseCode + ") " + entry.WarehouseName);
            cell.CloseElement();
        });

        AddColumn(builder, 80, "100px", "Inflow", Loc.GetRegisterFinishGridFieldsInflow(), context => cell =>
        {
            RegisterEntryDto entry = (RegisterEntryDto)context;

            cell.OpenElement(0, "span");
            // A null amount shows as 0; "n2" uses the current culture's grouping and two decimals,
            // so 1234.5 becomes "1,234.50" under en-US, followed by the euro sign.
            cell.AddContent(1, entry.Inflow.GetValueOrDefault().ToString("n2"));
            cell.AddMarkupContent(2, "€");
            cell.CloseElement();
        });

        AddColumn(builder, 90, "100px", "Expense", Loc.GetRegisterFinishGridFieldsExpense(), context => cell =>
        {
            RegisterEntryDto entry = (RegisterEntryDto)context;

            cell.OpenElement(0, "span");
            cell.AddContent(1, entry.Expense.GetValueOrDefault().ToString("n2"));
            cell.AddMarkupContent(2, "€");
            cell.CloseElement();
        });
    }

    /// <summary>
    /// Adds a grid column with an optional cell template.
    /// </summary>
    private static void AddColumn(RenderTreeBuilder builder, int sequence, string width, string field, string title, RenderFragment<object>? template = null)
    {
        // The region scopes the inner sequence numbers to this call, so every column can reuse 0
        // to 4 without clashing with the others.
        builder.OpenRegion(sequence);
        builder.OpenComponent<GridColumn>(0);
        builder.AddComponentParameter(1, "Width", width);
        builder.AddComponentParameter(2, "Field", field);
        builder.AddComponentParameter(3, "Title", title);
        // Without a template the grid renders the bound field's value as-is, which the Number and
        // Year columns rely on.
        if (template != null)
        {
            builder.AddComponentParameter(4, "Template", template);
        }
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Renders the view and PDF buttons of a register entry row.
    /// </summary>
    /// <param name="builder">The render tree builder.</param>
    /// <param name="entry">The register entry.</param>
    private void RenderCommandCell(RenderTreeBuilder builder, RegisterEntryDto entry)
    {
        // Only manual and expense bookings get buttons; rows with any other booking type leave the
        // command cell empty.
        if (entry.BookingType != RegisterEntryBookingType.Manual && entry.BookingType != RegisterEntryBookingType.Expense) return;

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "button-grid");

        // The view button appears only when ExpenseType equals the string "0"; the PDF button
        // below is added for every manual or expense row.
        if (entry.ExpenseType == "0")
        {
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "grid-button");
            builder.OpenComponent<SWhiteButton>(4);
            builder.AddComponentParameter(5, "Class", "btn-view");
            // The lambda captures this row's entry, so each button opens the data of its own row.
            builder.AddComponentParameter(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ViewEntryData(entry)));
            builder.AddComponentParameter(7, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(0, "<img src=\"_content/miteRen.Common.UI/ico/raldarex-img-search.svg\">")));
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.OpenElement(8, "div");
        builder.OpenComponent<SWhiteButton>(9);
        builder.AddComponentParameter(10, "Class", "btn-view");
        builder.AddComponentParameter(11, "Icon", (object)FontIcon.FilePdf);
        builder.AddComponentParameter(12, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EntryToPdf(entry)));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Runs once when the component initializes; the register is read before loading because
    /// LoadEntries returns early when no register is set.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        Register = ParametersLoader.Register;

        // The localized entry types are loaded before the entries, so the Type column has its
        // texts once the rows arrive.
        LocalizedRegisterEntryType = EnumLocalizer.GetLocalizedEnum<Common.Enumerations.RegisterEntryType>();

        await LoadEntries();
    }

    /// <summary>
    /// Loads register entries into grid.
    /// </summary>
    protected async Task LoadEntries()
    {
        // With no current register nothing is queried and the grid stays empty.
        if (Register == null) return;

        // The loader dialog stays open while the query runs and is closed at the end of this
        // method.
        ISDialogReference loader = DialogService.ShowLoader();
        
        // Entries are requested by both the code and the id of the current register.
        GetRegisterEntriesListQuery query = new() { RegisterCode = Register.RegisterCode, RegisterId = Register.RegisterId };

        Result<List<RegisterEntryDto>>? res = await Mediator.Send(query);

        // Emptying the existing list first means that a failed or empty result leaves the grid
        // with no rows instead of stale ones.
        GridData.Clear();

        if (res is { Data: not null } && res.Data.Any())
        {
            // The field now refers to the returned list rather than copying into the old one;
            // Rebind below makes the grid read the data again.
            GridData = res.Data;
        }

        Grid?.Rebind();

        loader.Close();
    }

    /// <summary>
    /// Handler for view button click.
    /// </summary>
    /// <param name="dto">The register entry.</param>
    protected async Task ViewEntryData(RegisterEntryDto dto)
    {
        // The query takes the whole entry, and its result is the list of invoices behind that
        // entry.
        GetRegisterEntryInvoicesQuery query = new() { Entry = dto };

        Result<List<RegisterInvoiceDto>>? res = await Mediator.Send(query);

        if (res.Data != null && res.Data.Any())
        {
            // The dialog title depends on the entry type: any type other than Expense gets the
            // inflow title and Expense gets the expense title, both with the date formatted as
            // dd.MM.yyyy.
            await DialogService.Show<RegisterFinishEntryDataGridDialogContent>(dto.Type != Common.Enumerations.RegisterEntryType.Expense ? Loc.GetRegisterFinishRegisterInflow(dto.Date.GetValueOrDefault().Date.ToString("dd.MM.yyyy")) : Loc.GetRegisterFinishRegisterExpense(dto.Date.GetValueOrDefault().Date.ToString("dd.MM.yyyy")),
                p =>
                {
                    p.Add("GridData", res.Data);

                    // Gives the detail dialog a way to export the same entry through EntryToPdf,
                    // so a PDF made from the dialog also reaches the parent's PrintPDF handler.
                    p.Add("PrintEntry", EventCallback.Factory.Create(this, async () => await EntryToPdf(dto)));
                },
                options =>
                {
                    options.AddCancelButton();
                }).Result;
        }
        else
        {
            // Shown when the entry has no invoices to list.
            await DialogService.ShowMessageBox(Loc.GetRegisterFinishWarning(), Loc.GetRegisterFinishNoData(), "OK");
        }
    }

    /// <summary>
    /// Exports register entry to PDF.
    /// </summary>
    /// <param name="dto">The register entry.</param>
    protected async Task EntryToPdf(RegisterEntryDto dto)
    {
        GetEntryReportPDFQuery query = new GetEntryReportPDFQuery() { RegisterEntry = dto };

        Result<DevExpress.XtraReports.UI.XtraReport>? res = await Mediator.Send(query);

        // Export goes ahead only when the query succeeded and returned a report; otherwise the
        // same no-data warning as in ViewEntryData is shown.
        if (res is { Data: not null, Succeeded: true })
        {
            MemoryStream ms = new();
            // The report is rendered into memory, and ToArray below takes its bytes for the model.
            await res.Data.ExportToPdfAsync(ms);

            byte[] data = ms.ToArray();

            // File name, subject and title all branch on the entry type the same way; the file
            // name uses dd_MM_yyyy while subject and title use dd.MM.yyyy, and all three end in
            // ".pdf".
            PrintPDFModel model = new PrintPDFModel
            {
                Report = res.Data,
                Data = data,
                FileName = dto.Type != Common.Enumerations.RegisterEntryType.Expense ? $"Blagajniški_Prejemek_{dto.Date.GetValueOrDefault().Date.ToString("dd_MM_yyyy")}.pdf" : $"Blagajniški_Izdatek_{dto.Date.GetValueOrDefault().Date.ToString("dd_MM_yyyy")}.pdf",
                Subject = dto.Type != Common.Enumerations.RegisterEntryType.Expense ? $"Blagajniški prejemek {dto.Date.GetValueOrDefault().Date.ToString("dd.MM.yyyy")}.pdf" : $"Blagajniški izdatek {dto.Date.GetValueOrDefault().Date.ToString("dd.MM.yyyy")}.pdf",
                Title = dto.Type != Common.Enumerations.RegisterEntryType.Expense ? $"Blagajniški prejemek {dto.Date.GetValueOrDefault().Date.ToString("dd.MM.yyyy")}.pdf" : $"Blagajniški izdatek {dto.Date.GetValueOrDefault().Date.ToString("dd.MM.yyyy")}.pdf"
            };
            
            // The parent decides what to do with the PDF; if no handler is bound, nothing further
            // happens.
            await PrintPDF.InvokeAsync(model);
        }
        else
        {
            await DialogService.ShowMessageBox(Loc.GetRegisterFinishWarning(), Loc.GetRegisterFinishNoData(), "OK");
        }
    }

    /// <summary>
    /// Handler for expense enter button click.
    /// </summary>
    protected async Task EnterExpense()
    {
        // Clears earlier toasts so that only the result of this entry attempt is shown afterwards.
        ToastService.Clear();

        // The expense dialog gets no parameters; its result is awaited through the dialog
        // reference.
        SDialogResult? result = await DialogService.Show<RegisterFinishEnterExpenseDialogContent>(Loc.GetRegisterFinishEnterExpense(),
        _ => { },
        options =>
        {
            options.AddConfirmCancelButton();
            options.MinWidth = "300px";
        }).Result;

        if (result is { Data: not null })
        {
            // Only a confirm press with returned data inserts the expense; a cancel or close does
            // nothing.
            if (result.BtnId?.ButtonId == SDialogButtonId.Confirm)
            {
                // Relies on the expense dialog returning a RegisterEntryDto as its data; any other
                // type would fail this cast.
                RegisterEntryDto entry = (RegisterEntryDto)result.Data;

                InsertRegisterEntryExpenseCommand command = new InsertRegisterEntryExpenseCommand { Entry = entry };

                Result<bool>? res = await Mediator.Send(command);

                // The grid is reloaded and a success toast shown only when the command reports
                // true; a false or failed result gives no message here.
                if (res is { Data: true })
                {
                    await LoadEntries();
                    ToastService.Success(Loc.GetRegisterFinishExpenseEntered());
                }
            }
        }
    }

    /// <summary>
    /// Handles the initialization of grid state parameters.
    /// </summary>
    /// <param name="args">The event data for grid state initialization.</param>
    private void OnGridStateInit(GridStateEventArgs<RegisterEntryDto> args)
    {
        // Changes to this state object are applied by the grid as its initial state.
        GridState<RegisterEntryDto> gridState = args.GridState;

        gridState.GroupDescriptors =
        [
            new GroupDescriptor()
            {
                // Groups by the hidden Date column, with MemberType matching the nullable Date
                // property; the descending direction puts the newest date group first.
                Member = "Date",
                MemberType = typeof(DateTime?),
                SortDirection = Telerik.DataSource.ListSortDirection.Descending
            }
        ];
    }
}
