/*
 * Builds the expense-entry form for finishing a register: a read-only warehouse label, an
 * expense-type dropdown, a date picker, a numeric amount input and a note box. Every field reads
 * from and writes to the one Entry object. On initialization the component loads the expense types
 * and, when a POS device is set, the warehouse through MediatR queries, then stamps the entry's
 * dates. Callers read the result through GetComponentData and check it through IsValid, from the
 * two interfaces it implements. The captured dropdown reference lets the component refresh that
 * field after the type list or the selection changes.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common.DTOs;
using miteRen.Common.Interfaces;
using miteRen.Common.UI.Shared.Components.Controls;
using miteRen.Core.Application.Client.Features.PosHardware.Queries;
using miteRen.Core.Application.Client.Features.Warehouse.Queries;
using miteRen.Core.Application.Client.Services;
using MediatR;
using Telerik.Blazor.Components;

namespace miteRen.Presentation.Client.Shared.Components.Register.Finish
{
    public class RegisterFinishEnterExpenseDialogContent : ComponentBase, IComponentDataProvider, IComponentDataValidator
    {
        [Inject] private IPosAppContext AppContext { get; set; }

        [Inject] private IMediator Mediator { get; set; }

        [Inject] private ClientLocalizer Loc { get; set; }

        /// <summary>
        /// Shared state for every field: each ValueChanged callback writes straight into it, and
        /// GetComponentData returns it.
        /// </summary>
        public RegisterEntryDto Entry { get; set; } = new();

        /// <summary>
        /// Starts empty and is replaced only when the query returns at least one type, so the
        /// dropdown has no options until then.
        /// </summary>
        public List<RegisterExpenseTypeDto> ExpenseTypes { get; set; } = new();

        /// <summary>
        /// Captured during render through AddComponentReferenceCapture and null until the dropdown
        /// has rendered, which is why every Refresh call on it is null-conditional.
        /// </summary>
        private SLabelDropdownList<RegisterExpenseTypeDto, string> ExpenseTypeField { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed constants shared across the nested fragments, so Blazor's
            // diff can match frames between renders; new ones must stay unique and must not be
            // computed.
            builder.OpenComponent<TelerikGridLayout>(0);
            builder.AddComponentParameter(1, "RowSpacing", "5px");
            builder.AddComponentParameter(2, "ColumnSpacing", "5px");
            builder.AddComponentParameter(3, "GridLayoutColumns", new RenderFragment(BuildLayoutColumns));
            builder.AddComponentParameter(5, "GridLayoutRows", new RenderFragment(BuildLayoutRows));
            builder.AddComponentParameter(9, "GridLayoutItems", new RenderFragment(BuildLayoutItems));
            builder.CloseComponent();
            builder.AddMarkupContent(60, "<style></style>");
        }

        private void BuildLayoutColumns(RenderTreeBuilder builder)
        {
            builder.OpenComponent<GridLayoutColumn>(4);
            builder.CloseComponent();
        }

        private void BuildLayoutRows(RenderTreeBuilder builder)
        {
            builder.OpenComponent<GridLayoutRow>(6);
            builder.CloseComponent();
            builder.OpenComponent<GridLayoutRow>(8);
            builder.CloseComponent();
        }

        private void BuildLayoutItems(RenderTreeBuilder builder)
        {
            builder.OpenComponent<GridLayoutItem>(10);
            builder.AddComponentParameter(11, "Row", 1);
            builder.AddComponentParameter(12, "Column", 1);
            builder.AddComponentParameter(13, "ChildContent", new RenderFragment(content =>
            {
                content.OpenComponent<SLabelTextBox>(14);
                content.AddComponentParameter(15, "Label", Loc.GetRegisterFinishGridFieldsWarehouse());
                // Read-only text built from the two warehouse fields set in OnInitializedAsync;
                // code "7" and name "Central" show as "(7) Central", and a missing warehouse gives
                // "() ".
                content.AddComponentParameter(16, "Value", "(" + Entry.WarehouseCode + ") " + Entry.WarehouseName);
                content.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<GridLayoutItem>(18);
            builder.AddComponentParameter(19, "Row", 2);
            builder.AddComponentParameter(20, "Column", 1);
            builder.AddComponentParameter(21, "ChildContent", new RenderFragment(content =>
            {
                content.OpenComponent<SLabelDropdownList<RegisterExpenseTypeDto, string>>(22);
                content.AddComponentParameter(23, "Label", Loc.GetRegisterFinishGridFieldsExpenseType());
                content.AddComponentParameter(24, "Data", ExpenseTypes);
                content.AddComponentParameter(25, "Value", Entry.ExpenseType);
                // Selection goes through ExpenseTypeChanged rather than a plain assignment so that
                // the note can be filled from the chosen type.
                content.AddComponentParameter(26, "ValueChanged", EventCallback.Factory.Create<string>(this, ExpenseTypeChanged));
                // Binds by the type's Id string, which is what Entry.ExpenseType stores, and shows
                // its Name.
                content.AddComponentParameter(27, "ValueField", "Id");
                content.AddComponentParameter(28, "TextField", "Name");
                content.AddComponentParameter(29, "Width", "auto");
                content.AddComponentReferenceCapture(30, component => ExpenseTypeField = (SLabelDropdownList<RegisterExpenseTypeDto, string>)component);
                content.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<GridLayoutItem>(32);
            builder.AddComponentParameter(33, "Row", 3);
            builder.AddComponentParameter(34, "Column", 1);
            builder.AddComponentParameter(35, "ChildContent", new RenderFragment(content =>
            {
                content.OpenComponent<SLabelDatePicker<DateTime?>>(36);
                content.AddComponentParameter(37, "Label", Loc.GetRegisterFinishGridFieldsDate());
                content.AddComponentParameter(38, "Value", Entry.Date);
                content.AddComponentParameter(39, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => Entry.Date = value));
                content.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<GridLayoutItem>(41);
            builder.AddComponentParameter(42, "Row", 4);
            builder.AddComponentParameter(43, "Column", 1);
            builder.AddComponentParameter(44, "ChildContent", new RenderFragment(content =>
            {
                content.OpenComponent<SLabelNumericKeyPadInput>(45);
                content.AddComponentParameter(46, "Label", Loc.GetRegisterFinishGridFieldsExpense());
                // The input accepts zero, but IsValid rejects it, so a zero amount can be entered
                // yet fails validation.
                content.AddComponentParameter(47, "Min", 0m);
                content.AddComponentParameter(48, "Max", decimal.MaxValue);
                content.AddComponentParameter(49, "Value", Entry.Expense);
                content.AddComponentParameter(50, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => Entry.Expense = value));
                content.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<GridLayoutItem>(52);
            builder.AddComponentParameter(53, "Row", 5);
            builder.AddComponentParameter(54, "Column", 1);
            builder.AddComponentParameter(55, "ChildContent", new RenderFragment(content =>
            {
                content.OpenComponent<SLabelTextBox>(56);
                content.AddComponentParameter(57, "Label", Loc.GetRegisterFinishGridFieldsNote());
                content.AddComponentParameter(58, "Value", Entry.Note);
                content.AddComponentParameter(59, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Entry.Note = value));
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            // Expense types are loaded before the warehouse lookup; each query waits for the
            // previous one to finish.
            await LoadExpenseTypes();

            // Without a current POS device the warehouse fields are left as they are.
            if (AppContext.CurrentPosDevice is not null)
            {
                var query = new GetWarehouseQuery
                {
                    BusinessPremiseId = AppContext.CurrentPosDevice?.BusinessPremiseID ?? string.Empty,
                    ElectronicDeviceID = AppContext.CurrentPosDevice?.ElectronicDeviceID ?? string.Empty,
                };
                var warehouse = await Mediator.Send(query);
                // A null result leaves both fields as empty strings rather than null.
                Entry.WarehouseCode = warehouse?.Code ?? string.Empty;
                Entry.WarehouseName = warehouse?.Name ?? string.Empty;
            }

            // Date starts at today's midnight while OriginalDate keeps the full current time, so
            // the two differ in their time part.
            Entry.Date = DateTime.Today;
            Entry.OriginalDate = DateTime.Now;
        }

        public async Task<object> GetComponentData()
        {
            var entry = Entry;
            // Strips any time part, so 14:30 on a given day becomes 00:00 that same day; a null
            // date becomes DateTime.MinValue through GetValueOrDefault.
            entry.Date = entry.Date.GetValueOrDefault().Date;
            // Wrapped in Task.FromResult to fit the Task-returning signature; no real asynchronous
            // work is done here.
            return await Task.FromResult(entry);
        }

        private async Task LoadExpenseTypes()
        {
            var query = new GetRegisterExpenseTypesQuery();
            var res = await Mediator.Send(query);
            // A null or empty list leaves the current types in place instead of clearing them.
            if (res.Data != null && res.Data.Any())
            {
                ExpenseTypes = res.Data;
                // Asks the captured dropdown to refresh after the list is swapped; the call is
                // skipped while the dropdown has not rendered.
                ExpenseTypeField?.Refresh();
            }
        }

        protected void ExpenseTypeChanged(string typeId)
        {
            Entry.ExpenseType = typeId;
            ExpenseTypeField?.Refresh();
            // Overwrites any note already typed with the chosen type's name; an id not found in
            // the list gives an empty note.
            Entry.Note = ExpenseTypes.FirstOrDefault(f => f.Id.Equals(typeId))?.Name ?? string.Empty;
        }

        public Task<bool> IsValid()
        {
            // Checks run in order and stop at the first failure: type, then amount, then date. The
            // type check rejects an id equal to the empty string.
            if (Entry.ExpenseType == string.Empty)
            {
                return Task.FromResult(false);
            }

            // A missing amount fails this check, as do values of zero or below.
            if (!Entry.Expense.HasValue || Entry.Expense <= 0)
            {
                return Task.FromResult(false);
            }

            // The date picker can clear its value, which leaves the date null here.
            if (!Entry.Date.HasValue)
            {
                return Task.FromResult(false);
            }

            return Task.FromResult(true);
        }
    }
}
