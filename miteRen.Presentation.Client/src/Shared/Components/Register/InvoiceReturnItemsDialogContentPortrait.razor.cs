/*
 * Supplies the content of a two-step return dialog. While ViewModel.Step is 0 it shows a list of
 * connection types. Choosing a type that is in ConnectionTypes stores it, tells the parent, calls
 * ViewModel.Next() and re-renders. On any other step it renders the child content for the stored
 * type and captures a reference to it. GetComponentData and IsValid pass through to that captured
 * child, so they only give real results after a selection has been made and the child has
 * rendered.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;
using miteRen.Common.Models;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Components.Dialog;
using miteRen.Common.DTOs.Document.Invoice;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public partial class InvoiceReturnItemsDialogContentPortrait : ComponentBase, IComponentDataProvider, IComponentDataValidator
{
    /// <summary>
    /// Its Step value decides whether the selection list or the child content is rendered; it must
    /// be supplied because it is never null-checked.
    /// </summary>
    [Parameter]
    [EditorRequired]
    public SDialogUIState ViewModel { get; set; } = null!;

    /// <summary>
    /// Optional; it is invoked only after a valid selection and before ViewModel.Next() runs.
    /// </summary>
    [Parameter]
    public Action<VoidConnectionType>? OnConnectionTypeChanged { get; set; }

    /// <summary>
    /// Not evaluated here; it is handed unchanged to the backend child content.
    /// </summary>
    [Parameter]
    [EditorRequired]
    public Func<InvoiceDto, (bool IsValid, string ErrorMessage)> IsManualVoidValid { get; set; } = null!;

    [Parameter]
    public Country Country { get; set; }

    /// <summary>
    /// Serves as both the options shown and the set that OnConnectionTypeSelected accepts; with an
    /// empty list no selection ever takes effect.
    /// </summary>
    [Parameter]
    [EditorRequired]
    public List<IdTextModel<VoidConnectionType>> ConnectionTypes { get; set; } = [];

    /// <summary>
    /// Holds the enum's default value until a selection is accepted, and both interface methods
    /// switch on it.
    /// </summary>
    private VoidConnectionType SelectedConnectionType { get; set; }
    /// <summary>
    /// Filled by reference capture only once the matching child has rendered, so it stays null
    /// before that.
    /// </summary>
    private InvoiceReturnBackendConnectionDialogContentPortrait? BackendConnectionContent { get; set; }
    private InvoiceReturnSalesBookConnectionDialogContentPortrait? SalesBookConnectionContent { get; set; }
    private IssuedInvoiceChangeReasonDialogContentPortrait? ReasonContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Returning early here means no child content or reference capture exists during the
        // selection step.
        if (ViewModel.Step == 0)
        {
            builder.OpenComponent<SValueSelectionDialog<IdTextModel<VoidConnectionType>, VoidConnectionType>>(0);
            builder.AddComponentParameter(1, "Data", ConnectionTypes);
            builder.AddComponentParameter(2, "Value", SelectedConnectionType);
            builder.AddComponentParameter(3, "ValueField", "Id");
            builder.AddComponentParameter(4, "TextField", "Text");
            builder.AddComponentParameter(5, "ValueSelected", EventCallback.Factory.Create<VoidConnectionType>(this, OnConnectionTypeSelected));
            // Keeps the dialog open after a pick so it can move on to the next step instead of
            // closing.
            builder.AddComponentParameter(6, "CloseOnSelection", false);
            builder.CloseComponent();
            return;
        }

        // A connection type without a case renders nothing, and the interface methods then return
        // null and false.
        switch (SelectedConnectionType)
        {
            case VoidConnectionType.Backend:
                builder.OpenComponent<InvoiceReturnBackendConnectionDialogContentPortrait>(7);
                builder.AddComponentParameter(8, "Country", Country);
                builder.AddComponentParameter(9, "IsManualVoidValid", IsManualVoidValid);
                builder.AddComponentReferenceCapture(10, component => BackendConnectionContent = (InvoiceReturnBackendConnectionDialogContentPortrait)component);
                builder.CloseComponent();
                break;

            case VoidConnectionType.SalesBook:
                builder.OpenComponent<InvoiceReturnSalesBookConnectionDialogContentPortrait>(11);
                builder.AddComponentReferenceCapture(12, component => SalesBookConnectionContent = (InvoiceReturnSalesBookConnectionDialogContentPortrait)component);
                builder.CloseComponent();
                break;

            case VoidConnectionType.Cashier:
                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "flexible-dialog-content-section");
                // The cashier content gets no parameters and no captured reference, so only the
                // reason content below takes part in data and validation.
                builder.OpenComponent<IssuedInvoiceChangeReasonCashierDialogContent>(15);
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "flexible-dialog-content-section");
                builder.OpenComponent<IssuedInvoiceChangeReasonDialogContentPortrait>(19);
                builder.AddComponentParameter(20, "Tag", "S");
                builder.AddComponentReferenceCapture(21, component => ReasonContent = (IssuedInvoiceChangeReasonDialogContentPortrait)component);
                builder.CloseComponent();
                builder.CloseElement();
                break;
        }
    }

    private Task OnConnectionTypeSelected(VoidConnectionType connectionType)
    {
        // Rejects values outside ConnectionTypes; in that case the stored type, the step and the
        // rendered output all stay unchanged.
        if (!ConnectionTypes.Any(item => item.Id == connectionType))
        {
            return Task.CompletedTask;
        }

        SelectedConnectionType = connectionType;
        // The parent learns of the new type before the step advances.
        OnConnectionTypeChanged?.Invoke(connectionType);

        ViewModel.Next();

        // Re-renders through the dispatcher so the new step shows the child content for the chosen
        // type.
        return InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Returns null when no type matches or the child has not been captured yet, for example if
    /// this is called before the second step has rendered.
    /// </summary>
    public Task<object?> GetComponentData() => SelectedConnectionType switch
    {
        VoidConnectionType.Backend => BackendConnectionContent?.GetComponentData() ?? Task.FromResult<object?>(null),
        VoidConnectionType.SalesBook => SalesBookConnectionContent?.GetComponentData() ?? Task.FromResult<object?>(null),
        VoidConnectionType.Cashier => ReasonContent?.GetComponentData() ?? Task.FromResult<object?>(null),
        _ => Task.FromResult<object?>(null),
    };

    /// <summary>
    /// Returns false in the same cases as GetComponentData, so the dialog cannot count as valid
    /// without a rendered child.
    /// </summary>
    public Task<bool> IsValid() => SelectedConnectionType switch
    {
        VoidConnectionType.Backend => BackendConnectionContent?.IsValid() ?? Task.FromResult(false),
        VoidConnectionType.SalesBook => SalesBookConnectionContent?.IsValid() ?? Task.FromResult(false),
        VoidConnectionType.Cashier => ReasonContent?.IsValid() ?? Task.FromResult(false),
        _ => Task.FromResult(false),
    };
}
