/*
 * Renders the analytics part of a delivery note form: two columns of labeled inputs, with
 * accounting book group, cost center and cost unit on the left, and clerk, work order and analytic
 * on the right. Each picker reads its options from ViewModel.CodeTableCacheService and its current
 * value from ViewModel.Document, and it writes a change back into that shared document through a
 * handler for that field. The pickers also offer a search button that opens a code table dialog
 * through IPosDialogService; a confirmed pick is written to the document and pushed into the
 * picker through the reference captured during rendering. Every handler that changes the document
 * ends by sending an UpdateDeliveryNoteCommand carrying the whole document through MediatR.
 */
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace miteRen.Presentation.Client.Shared.Components.Register.DeliveryNote
{
	#line hidden
	using System;
	using System.Collections.Generic;
	using System.Threading.Tasks;
	using Microsoft.AspNetCore.Components;
	#nullable restore
	using miteRen.Presentation.Client.Model.Register.DeliveryNote;
	using miteRen.Common.UI.Shared.Components.Controls;
	using miteRen.Common.DTOs;
	using miteRen.Core.Domain.Client.Entities;
	using miteRen.Common.Enumerations;
	using miteRen.Core.Application.Client.Features.DeliveryNote.Commands;
	using miteRen.Common.Models;
	using miteRen.Presentation.Client.Services.Dialog;
	using MediatR;
	using GeneratedLocalization.miteRen.Infrastructure.Client;
	
	#line default
	#line hidden
	#nullable disable
	/// <summary>
	/// Blazor component bound to a RegisterDeliveryNoteViewModel supplied by an ancestor. It keeps
	/// no document state of its own and edits ViewModel.Document in place, so other code holding
	/// the same view model reads the mutated object.
	/// </summary>
	public class DeliveryNoteAnalytics : ComponentBase
	{
		#pragma warning disable 1998
		/// <summary>
		/// Builds the markup on each render. The integer passed to each builder call is a sequence
		/// number the renderer uses to match frames between renders. The numbers must stay constant
		/// and unique within this method, because renumbering or reusing one makes the diff pair up
		/// the wrong frames.
		/// </summary>
		protected override void BuildRenderTree(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
		{
			__builder.OpenElement(0, "div");
			__builder.AddAttribute(1, "class", "delivery-note-analytics-container");
			__builder.OpenElement(2, "div");
			__builder.AddAttribute(3, "class", "delivery-note-analytics-left");
			// Book group picker. Items are matched by their Id property and shown, filtered and
			// valued by IdName. SelectedValue is read straight from the document, so the picker
			// shows whatever the document holds at render time.
			__builder.OpenComponent<SLabelAutoComplete<AccountingBookGroupDto>>(4);
			__builder.AddComponentParameter(5, "IdField", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("Id"));
			__builder.AddComponentParameter(6, "SelectedValue", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<miteRen.Common.DTOs.AccountingBookGroupDto>(ViewModel.Document.AccountingBookGroup));
			// Forwards the chosen item to OnAccountingBookGroupChanged, which also accepts a null
			// item. Because the callback is created with this component as receiver, the component
			// rerenders after the handler's task completes.
			__builder.AddComponentParameter(7, "SelectedValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<AccountingBookGroupDto>>(EventCallback.Factory.Create<AccountingBookGroupDto>(this, async (AccountingBookGroupDto dto) => await OnAccountingBookGroupChanged(dto))));
			__builder.AddComponentParameter(8, "Label", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(Loc.GetDeliveryNotesDeliveryNoteBookGroup()));
			// Options come from the shared code table cache rather than a query made here, so the
			// list is whatever the cache currently holds.
			__builder.AddComponentParameter(9, "Data", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.IEnumerable<AccountingBookGroupDto>>(ViewModel.CodeTableCacheService.AccountingBookGroups));
			__builder.AddComponentParameter(10, "DisplayText", (Func<AccountingBookGroupDto, string>)(BookGroupText));
			__builder.AddComponentParameter(11, "Filterable", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
			__builder.AddComponentParameter(12, "ValueField", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("IdName"));
			// Every input gets the same ReadOnly flag, so the whole panel switches between
			// editable and read-only together.
			__builder.AddComponentParameter(13, "ReadOnly", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(ReadOnly));
			__builder.AddComponentParameter(14, "DisplayField", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("IdName"));
			// The search button goes through the dialog flow in OnAccountingBookGroupSearch
			// instead of filtering in the box.
			__builder.AddComponentParameter(15, "OnSearchClicked", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback>(EventCallback.Factory.Create(this, new Func<Task>(OnAccountingBookGroupSearch))));
			// Keying the picker on the stored id makes the renderer discard and recreate it
			// whenever the id changes, for example from "AccountingBookGroupId:" to
			// "AccountingBookGroupId:B1". The new instance then starts from the new SelectedValue
			// instead of keeping internal state from the old one.
			__builder.SetKey(GetRefreshKey("AccountingBookGroupId", ViewModel.Document.AccountingBookGroupId));
			__builder.AddComponentReferenceCapture(16, (__value) => {
#nullable restore
#line 36 "D:\Projects\pos\miteRen.Presentation.Client\Shared\Components\Register\DeliveryNote\DeliveryNoteAnalytics.razor"
                    // The reference is assigned only once the picker instance exists, so the field
                    // is null until the first render has run. The search handlers check for that.
                    AccountingBookGroupAutoComplete = (SLabelAutoComplete<AccountingBookGroupDto>)__value;

#line default
#line hidden
#nullable disable
			}
			);
			__builder.CloseComponent();
			__builder.AddMarkupContent(17, "\r\n        ");
			// Cost center picker. It is wired like the book group picker but keyed on CostCenterId
			// and routed to the cost center handlers.
			__builder.OpenComponent<SLabelAutoComplete<CostCenterDto>>(18);
			__builder.AddComponentParameter(19, "IdField", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("Id"));
			__builder.AddComponentParameter(20, "SelectedValue", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<miteRen.Common.DTOs.CostCenterDto>(ViewModel.Document.CostCenter));
			__builder.AddComponentParameter(21, "SelectedValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<CostCenterDto>>(EventCallback.Factory.Create<CostCenterDto>(this, async (CostCenterDto dto) => await OnCostCenterChanged(dto))));
			__builder.AddComponentParameter(22, "Label", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(Loc.GetDeliveryNotesDeliveryNoteCostCenter()));
			__builder.AddComponentParameter(23, "Data", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.IEnumerable<CostCenterDto>>(ViewModel.CodeTableCacheService.CostCenters));
			__builder.AddComponentParameter(24, "DisplayText", (Func<CostCenterDto, string>)(CostCenterText));
			__builder.AddComponentParameter(25, "Filterable", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
			__builder.AddComponentParameter(26, "ReadOnly", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(ReadOnly));
			__builder.AddComponentParameter(27, "DisplayField", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("IdName"));
			__builder.AddComponentParameter(28, "OnSearchClicked", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback>(EventCallback.Factory.Create(this, new Func<Task>(OnCostCenterSearch))));
			__builder.AddComponentParameter(29, "ValueField", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("IdName"));
			__builder.SetKey(GetRefreshKey("CostCenterId", ViewModel.Document.CostCenterId));
			__builder.AddComponentReferenceCapture(30, (__value) => {
#nullable restore
#line 45 "D:\Projects\pos\miteRen.Presentation.Client\Shared\Components\Register\DeliveryNote\DeliveryNoteAnalytics.razor"
                    CostCenterAutoComplete = (SLabelAutoComplete<CostCenterDto>)__value;

#line default
#line hidden
#nullable disable
			}
			);
			__builder.CloseComponent();
			__builder.AddMarkupContent(31, "\r\n        ");
			// Cost unit picker, wired the same way apart from its key.
			__builder.OpenComponent<SLabelAutoComplete<CostUnitDto>>(32);
			__builder.AddComponentParameter(33, "IdField", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("Id"));
			__builder.AddComponentParameter(34, "SelectedValue", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<miteRen.Common.DTOs.CostUnitDto>(ViewModel.Document.CostUnit));
			__builder.AddComponentParameter(35, "SelectedValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<CostUnitDto>>(EventCallback.Factory.Create<CostUnitDto>(this, async (CostUnitDto dto) => await OnCostUnitChanged(dto))));
			__builder.AddComponentParameter(36, "Label", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(Loc.GetDeliveryNotesDeliveryNoteCostUnit()));
			__builder.AddComponentParameter(37, "Data", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.IEnumerable<CostUnitDto>>(ViewModel.CodeTableCacheService.CostUnits));
			__builder.AddComponentParameter(38, "DisplayText", (Func<CostUnitDto, string>)(CostUnitText));
			__builder.AddComponentParameter(39, "Filterable", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
			__builder.AddComponentParameter(40, "ReadOnly", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(ReadOnly));
			__builder.AddComponentParameter(41, "DisplayField", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("IdName"));
			__builder.AddComponentParameter(42, "OnSearchClicked", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback>(EventCallback.Factory.Create(this, new Func<Task>(OnCostUnitSearch))));
			__builder.AddComponentParameter(43, "ValueField", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("IdName"));
			// The key is taken from CostUnit?.Id on the object itself, because the cost unit
			// handlers assign only the CostUnit object. With no cost unit the key is "CostUnit:".
			__builder.SetKey(GetRefreshKey("CostUnit", ViewModel.Document.CostUnit?.Id));
			__builder.AddComponentReferenceCapture(44, (__value) => {
#nullable restore
#line 54 "D:\Projects\pos\miteRen.Presentation.Client\Shared\Components\Register\DeliveryNote\DeliveryNoteAnalytics.razor"
                    CostUnitAutoComplete = (SLabelAutoComplete<CostUnitDto>)__value;

#line default
#line hidden
#nullable disable
			}
			);
			__builder.CloseComponent();
			__builder.CloseElement();
			__builder.AddMarkupContent(45, "\r\n    ");
			// Right column, holding the clerk picker, the work order text box and the analytic
			// picker.
			__builder.OpenElement(46, "div");
			__builder.AddAttribute(47, "class", "delivery-note-analytics-right");
			// Clerk picker, keyed on ClerkId and routed to the clerk handlers.
			__builder.OpenComponent<SLabelAutoComplete<ClerkDto>>(48);
			__builder.AddComponentParameter(49, "IdField", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("Id"));
			__builder.AddComponentParameter(50, "SelectedValue", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<miteRen.Common.DTOs.ClerkDto>(ViewModel.Document.Clerk));
			__builder.AddComponentParameter(51, "SelectedValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<ClerkDto>>(EventCallback.Factory.Create<ClerkDto>(this, async (ClerkDto dto) => await OnClerkChanged(dto))));
			__builder.AddComponentParameter(52, "Label", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(Loc.GetDeliveryNotesDeliveryNoteClerk()));
			__builder.AddComponentParameter(53, "Data", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.IEnumerable<ClerkDto>>(ViewModel.CodeTableCacheService.Clerks));
			__builder.AddComponentParameter(54, "DisplayText", (Func<ClerkDto, string>)(ClerkText));
			__builder.AddComponentParameter(55, "Filterable", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
			__builder.AddComponentParameter(56, "ReadOnly", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(ReadOnly));
			__builder.AddComponentParameter(57, "DisplayField", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("IdName"));
			__builder.AddComponentParameter(58, "OnSearchClicked", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback>(EventCallback.Factory.Create(this, new Func<Task>(OnClerkSearch))));
			__builder.AddComponentParameter(59, "ValueField", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("IdName"));
			__builder.SetKey(GetRefreshKey("ClerkId", ViewModel.Document.ClerkId));
			__builder.AddComponentReferenceCapture(60, (__value) => {
#nullable restore
#line 63 "D:\Projects\pos\miteRen.Presentation.Client\Shared\Components\Register\DeliveryNote\DeliveryNoteAnalytics.razor"
                    ClerkAutoComplete = (SLabelAutoComplete<ClerkDto>)__value;

#line default
#line hidden
#nullable disable
			}
			);
			__builder.CloseComponent();
			__builder.AddMarkupContent(61, "\r\n        ");
			// Work order is free text rather than a code table pick, so it has no search button,
			// no render key and no captured reference. It is given a MaxLength of 20.
			__builder.OpenComponent<SLabelTextBox>(62);
			__builder.AddComponentParameter(63, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(ViewModel.Document.WorkOrder));
			// Edits are routed through OnWorkOrderChanged, which turns a null value into an empty
			// string before sending the update.
			__builder.AddComponentParameter(64, "ValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<System.String>>(EventCallback.Factory.Create<System.String>(this, async (string workOrder) => await OnWorkOrderChanged(workOrder))));
			__builder.AddComponentParameter(65, "Label", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(Loc.GetDeliveryNotesDeliveryNoteWorkOrder()));
			__builder.AddComponentParameter(66, "ReadOnly", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(ReadOnly));
			__builder.AddComponentParameter(67, "MaxLength", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Int32>(20));
			__builder.CloseComponent();
			__builder.AddMarkupContent(68, "\r\n        ");
			// Analytic picker. Like the cost unit picker, it keys on the object's own Id.
			__builder.OpenComponent<SLabelAutoComplete<AnalyticDto>>(69);
			__builder.AddComponentParameter(70, "IdField", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("Id"));
			__builder.AddComponentParameter(71, "SelectedValue", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<miteRen.Common.DTOs.AnalyticDto>(ViewModel.Document.Analytic));
			__builder.AddComponentParameter(72, "SelectedValueChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<AnalyticDto>>(EventCallback.Factory.Create<AnalyticDto>(this, async (AnalyticDto dto) => await OnAnalyticChanged(dto))));
			__builder.AddComponentParameter(73, "Label", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(Loc.GetDeliveryNotesDeliveryNoteAnalytics()));
			__builder.AddComponentParameter(74, "Data", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.IEnumerable<AnalyticDto>>(ViewModel.CodeTableCacheService.Analytics));
			__builder.AddComponentParameter(75, "DisplayText", (Func<AnalyticDto, string>)(AnalyticText));
			__builder.AddComponentParameter(76, "Filterable", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
			__builder.AddComponentParameter(77, "ReadOnly", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(ReadOnly));
			__builder.AddComponentParameter(78, "DisplayField", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("IdName"));
			__builder.AddComponentParameter(79, "OnSearchClicked", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback>(EventCallback.Factory.Create(this, new Func<Task>(OnAnalyticSearch))));
			__builder.AddComponentParameter(80, "ValueField", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("IdName"));
			// With no analytic selected, the key is "Analytic:".
			__builder.SetKey(GetRefreshKey("Analytic", ViewModel.Document.Analytic?.Id));
			__builder.AddComponentReferenceCapture(81, (__value) => {
#nullable restore
#line 81 "D:\Projects\pos\miteRen.Presentation.Client\Shared\Components\Register\DeliveryNote\DeliveryNoteAnalytics.razor"
                    AnalyticAutoComplete = (SLabelAutoComplete<AnalyticDto>)__value;

#line default
#line hidden
#nullable disable
			}
			);
			__builder.CloseComponent();
			__builder.CloseElement();
			// Closes the outer container. The style block that follows sits outside it.
			__builder.CloseElement();
			__builder.AddMarkupContent(82, "\r\n\r\n\r\n");
			// Inline styles split the container into two halves of 50% width, floated left and
			// right with 5px padding each, matching the left and right div classes above.
			__builder.AddMarkupContent(83, "<style>\r\n    .delivery-note-analytics-container {\r\n        height: 100%;\r\n    }\r\n\r\n    .delivery-note-analytics-left {\r\n        height: 100%;\r\n        width: 50%;\r\n        float: left;\r\n        padding: 5px;\r\n    }\r\n\r\n    .delivery-note-analytics-right {\r\n        height: 100%;\r\n        width: 50%;\r\n        float: right;\r\n        padding: 5px;\r\n    }\r\n</style>");
		}
		#pragma warning restore 1998
#nullable restore
#line 126 "D:\Projects\pos\miteRen.Presentation.Client\Shared\Components\Register\DeliveryNote\DeliveryNoteAnalytics.razor"
           
    /// <summary>
    /// References to the rendered pickers, filled by the reference captures in BuildRenderTree, so
    /// the search handlers can call SetById after a dialog pick. When a key change recreates a
    /// picker, the capture stores the new instance here.
    /// </summary>
    private SLabelAutoComplete<AccountingBookGroupDto> AccountingBookGroupAutoComplete;

    private SLabelAutoComplete<CostCenterDto> CostCenterAutoComplete;

    private SLabelAutoComplete<CostUnitDto> CostUnitAutoComplete;

    private SLabelAutoComplete<ClerkDto> ClerkAutoComplete;

    private SLabelAutoComplete<AnalyticDto> AnalyticAutoComplete;

    /// <summary>
    /// Cascaded from an ancestor component. BuildRenderTree and every handler dereference ViewModel
    /// and ViewModel.Document with no null check, so an ancestor must cascade a
    /// RegisterDeliveryNoteViewModel before this component renders.
    /// </summary>
    [CascadingParameter]
    public RegisterDeliveryNoteViewModel ViewModel { get; set; }

    /// <summary>
    /// Passed unchanged to all six inputs. The handlers here do not check it themselves, so
    /// blocking edits depends on the inputs honouring the flag.
    /// </summary>
    [Parameter]
    public bool ReadOnly { get; set; }

    /// <summary>
    /// The DisplayText delegates all show IdName, the same property used as DisplayField and
    /// ValueField. Each one dereferences its argument, so it needs a non-null item.
    /// </summary>
    private string BookGroupText(AccountingBookGroupDto bookGroup) => bookGroup.IdName;

    private string CostCenterText(CostCenterDto costCenter) => costCenter.IdName;

    private string CostUnitText(CostUnitDto costUnit) => costUnit.IdName;

    private string ClerkText(ClerkDto clerk) => clerk.IdName;

    private string AnalyticText(AnalyticDto analytic) => analytic.IdName;

    /// <summary>
    /// Builds a render key from a field name and an id, treating null as empty.
    /// GetRefreshKey("ClerkId", null) gives "ClerkId:" and GetRefreshKey("ClerkId", "K7") gives
    /// "ClerkId:K7". The field name prefix keeps sibling pickers' keys distinct even when two of
    /// them hold the same id value.
    /// </summary>
    private string GetRefreshKey(string fieldName, string value)
        => $"{fieldName}:{value ?? string.Empty}";

    /// <summary>
    /// Applies a pick from the book group box. It stores the object, mirrors its Id into
    /// AccountingBookGroupId and marks the value as manually chosen before sending the update.
    /// </summary>
    private Task OnAccountingBookGroupChanged(AccountingBookGroupDto bookGroup)
    {
        ViewModel.Document.AccountingBookGroup = bookGroup;
        // A cleared selection stores an empty string rather than null. Changing this id also
        // changes the picker's render key, so the next render rebuilds the book group picker.
        ViewModel.Document.AccountingBookGroupId = bookGroup?.Id ?? string.Empty;
        // Records the value as chosen by the user, replacing whatever source the document had for
        // this field.
        ViewModel.Document.AccountingBookGroupSource = DeliveryNoteSuggestionSource.Manual;
        // Returning the send task lets the EventCallback wait for the update before it rerenders.
        return OnDocumentChanged();
    }

    /// <summary>
    /// Same steps as the book group handler, applied to CostCenter, CostCenterId and
    /// CostCenterSource.
    /// </summary>
    private Task OnCostCenterChanged(CostCenterDto costCenter)
    {
        ViewModel.Document.CostCenter = costCenter;
        ViewModel.Document.CostCenterId = costCenter?.Id ?? string.Empty;
        ViewModel.Document.CostCenterSource = DeliveryNoteSuggestionSource.Manual;
        return OnDocumentChanged();
    }

    /// <summary>
    /// Stores only the CostUnit object and sets no separate id or source field. The picker's render
    /// key reads the id from this object, so it follows the assignment.
    /// </summary>
    private Task OnCostUnitChanged(CostUnitDto costUnit)
    {
        ViewModel.Document.CostUnit = costUnit;
        return OnDocumentChanged();
    }

    /// <summary>
    /// Same steps as the book group handler, applied to Clerk, ClerkId and ClerkSource.
    /// </summary>
    private Task OnClerkChanged(ClerkDto clerk)
    {
        ViewModel.Document.Clerk = clerk;
        ViewModel.Document.ClerkId = clerk?.Id ?? string.Empty;
        ViewModel.Document.ClerkSource = DeliveryNoteSuggestionSource.Manual;
        return OnDocumentChanged();
    }

    private Task OnWorkOrderChanged(string workOrder)
    {
        // Null from the text box is stored as an empty string, so WorkOrder is not null after an
        // edit made here.
        ViewModel.Document.WorkOrder = workOrder ?? string.Empty;
        return OnDocumentChanged();
    }

    /// <summary>
    /// Like the cost unit handler, it assigns only the Analytic object before sending the update.
    /// </summary>
    private Task OnAnalyticChanged(AnalyticDto analytic)
    {
        ViewModel.Document.Analytic = analytic;
        return OnDocumentChanged();
    }

    /// <summary>
    /// Opens the code table dialog for book groups and applies its outcome. When the dialog reports
    /// false, nothing changes and no command is sent. When it reports true, the document is updated
    /// even if the returned item is null, which clears the selection and sets the id to an empty
    /// string.
    /// </summary>
    private async Task OnAccountingBookGroupSearch()
    {
        // The dialog is typed by entity and DTO, and it returns a confirmation flag together with
        // the picked item.
        var (result, bookGroup) = await PosDialogService.GetCodeTableDialog<AccountingBookGroup, AccountingBookGroupDto>();
        
        if (result)
        {
            ViewModel.Document.AccountingBookGroup = bookGroup;
            ViewModel.Document.AccountingBookGroupId = bookGroup?.Id ?? string.Empty;
            // A dialog pick counts as manual, the same as a pick in the box.
            ViewModel.Document.AccountingBookGroupSource = DeliveryNoteSuggestionSource.Manual;
            
            // SetById is skipped for a null pick, and also while the picker reference is still
            // null because the picker has not been rendered yet.
            if (bookGroup is not null)
            {
                // Update the SLabelAutoComplete component to reflect the new value
                if (AccountingBookGroupAutoComplete is not null)
                {
                    await AccountingBookGroupAutoComplete.SetById(bookGroup.Id);
                }
            }
            
            // The update command goes out last, after the document fields and the picker have both
            // been set, so it carries the dialog's choice.
            await OnDocumentChanged();
        }
    }

    /// <summary>
    /// Same flow as the book group search, writing CostCenter, CostCenterId and CostCenterSource
    /// from the dialog result.
    /// </summary>
    private async Task OnCostCenterSearch()
    {
        var (result, costCenter) = await PosDialogService.GetCodeTableDialog<CostCenter, CostCenterDto>();
        
        if (result)
        {
            ViewModel.Document.CostCenter = costCenter;
            ViewModel.Document.CostCenterId = costCenter?.Id ?? string.Empty;
            ViewModel.Document.CostCenterSource = DeliveryNoteSuggestionSource.Manual;
            
            if (costCenter is not null)
            {
                // Update the SLabelAutoComplete component to reflect the new value
                if (CostCenterAutoComplete is not null)
                {
                    await CostCenterAutoComplete.SetById(costCenter.Id);
                }
            }
            
            await OnDocumentChanged();
        }
    }

    /// <summary>
    /// Same flow, but it writes only the CostUnit object, matching OnCostUnitChanged.
    /// </summary>
    private async Task OnCostUnitSearch()
    {
        var (result, costUnit) = await PosDialogService.GetCodeTableDialog<CostUnit, CostUnitDto>();
        
        if (result)
        {
            // The render key for this picker reads CostUnit?.Id, so this assignment alone changes
            // the key when the picked id differs.
            ViewModel.Document.CostUnit = costUnit;
            
            if (costUnit is not null)
            {
                // Update the SLabelAutoComplete component to reflect the new value
                if (CostUnitAutoComplete is not null)
                {
                    await CostUnitAutoComplete.SetById(costUnit.Id);
                }
            }
            
            await OnDocumentChanged();
        }
    }

    /// <summary>
    /// Same flow as the book group search, writing Clerk, ClerkId and ClerkSource from the dialog
    /// result.
    /// </summary>
    private async Task OnClerkSearch()
    {
        var (result, clerk) = await PosDialogService.GetCodeTableDialog<Clerk, ClerkDto>();
        
        if (result)
        {
            ViewModel.Document.Clerk = clerk;
            ViewModel.Document.ClerkId = clerk?.Id ?? string.Empty;
            ViewModel.Document.ClerkSource = DeliveryNoteSuggestionSource.Manual;
            
            if (clerk is not null)
            {
                // Update the SLabelAutoComplete component to reflect the new value
                if (ClerkAutoComplete is not null)
                {
                    await ClerkAutoComplete.SetById(clerk.Id);
                }
            }
            
            await OnDocumentChanged();
        }
    }

    /// <summary>
    /// Same flow, but it writes only the Analytic object, matching OnAnalyticChanged.
    /// </summary>
    private async Task OnAnalyticSearch()
    {
        var (result, analytic) = await PosDialogService.GetCodeTableDialog<Analytic, AnalyticDto>();
        
        if (result)
        {
            ViewModel.Document.Analytic = analytic;
            
            if (analytic is not null)
            {
                // Update the SLabelAutoComplete component to reflect the new value
                if (AnalyticAutoComplete is not null)
                {
                    await AnalyticAutoComplete.SetById(analytic.Id);
                }
            }
            
            await OnDocumentChanged();
        }
    }

    /// <summary>
    /// Common final step of all handlers. It passes ViewModel.Document, the object the handlers
    /// just edited, to an UpdateDeliveryNoteCommand and sends it through MediatR. The returned task
    /// completes when the request handler finishes, and any exception from it surfaces in the
    /// handler awaiting or returning it.
    /// </summary>
    private Task OnDocumentChanged()
    {
        var command = new UpdateDeliveryNoteCommand()
        {
            DeliveryNote = ViewModel.Document
        };
        
        return Mediator.Send(command);
    }
#nullable restore
#line default
#line hidden
#nullable disable
		/// <summary>
        /// Refreshes the component UI.
        /// </summary>
        public Task Refresh()
        {
            // InvokeAsync runs StateHasChanged on the renderer's dispatcher. That lets Refresh be
            // called from outside this component's own event flow, such as from a parent or an
            // async continuation, and rerender with the current document.
            return InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Injected services: the dialog service for code table searches, the mediator that carries
        /// update commands, and the localizer that supplies the labels. The null! initializers only
        /// quiet nullable warnings, since Blazor sets injected properties before the component
        /// renders.
        /// </summary>
        [Inject]
        private IPosDialogService PosDialogService { get; set; } = null!;
        [Inject]
        private IMediator Mediator { get; set; } = null!;
        [Inject]
        private ClientLocalizer Loc { get; set; } = null!;
	}
}
#pragma warning restore 1591
