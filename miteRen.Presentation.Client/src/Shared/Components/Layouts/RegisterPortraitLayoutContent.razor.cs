/*
 * Holds the parameters and layout math for a portrait page body with an optional toolbar and
 * optional bottom content stacked at the bottom of the screen. The two computed flags decide how
 * many 68px bottom containers exist. That count sets the content's bottom margin and height, and
 * the toolbar flag sets where the bottom content sits. The other parameters are passed to the
 * markup as display state and callbacks.
 */
using miteRen.Common.Enumerations;
using miteRen.Common.UI.Model;
using miteRen.Presentation.Client.Model;
using Microsoft.AspNetCore.Components;

namespace miteRen.Presentation.Client.Shared.Components.Layouts;

public partial class RegisterPortraitLayoutContent : ComponentBase
{
    [Parameter]
    public List<SFabModel> FabButtons { get; set; } = [];

    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    [Parameter]
    public RenderFragment? BottomContent { get; set; }

    [Parameter]
    public ToolbarModel? ToolbarModel { get; set; }

    [Parameter]
    public string ContentClass { get; set; } = string.Empty;

    [Parameter]
    public bool IsToolbarVisible { get; set; } = true;

    [Parameter]
    public bool MenuButtonEnabled { get; set; } = true;

    [Parameter]
    public string AppBarTitle { get; set; } = string.Empty;

    [Parameter]
    public bool ShowDocumentIndicator { get; set; } = true;

    [Parameter]
    public DocumentType DocumentType { get; set; }

    [Parameter]
    public bool Voided { get; set; }

    [Parameter]
    public int UnfiscalizedCount { get; set; }

    [Parameter]
    public int UnsynchronizedCount { get; set; }

    [Parameter]
    public bool InvoiceStatusLoading { get; set; }

    [Parameter]
    public EventCallback OnMenuButtonClicked { get; set; }

    [Parameter]
    public EventCallback OnBackButtonClicked { get; set; }

    [Parameter]
    public string InvoiceAlertTitle { get; set; } = string.Empty;

    [Parameter]
    public EventCallback OnInvoiceAlertClicked { get; set; }

    /// <summary>
    /// The toolbar counts only when a model is supplied and visibility is on; a model alone is not
    /// enough.
    /// </summary>
    private bool HasToolbar => ToolbarModel is not null && IsToolbarVisible;

    private bool HasBottomContent => BottomContent is not null;

    /// <summary>
    /// Ranges from 0 to 2, and each present container reserves 68px, so a toolbar plus bottom
    /// content gives 136px.
    /// </summary>
    private int BottomContainerCount => (HasToolbar ? 1 : 0) + (HasBottomContent ? 1 : 0);

    private string BottomOffset => $"{BottomContainerCount * 68}px";

    private string GetContentClass()
    {
        // A caller's class is added after the base class and never replaces it.
        return string.IsNullOrWhiteSpace(ContentClass)
            ? "portrait-content"
            : $"portrait-content {ContentClass}";
    }

    private string GetContentStyle()
    {
        // Height subtracts the bottom offset plus fixed 56px and 5px from the viewport; with both
        // containers present this is calc(100vh - 56px - 136px - 5px).
        return $"margin-bottom: {BottomOffset}; height: calc(100vh - 56px - {BottomOffset} - 5px);";
    }

    private string GetBottomContentStyle()
    {
        // The bottom content sits 68px up, directly above a shown toolbar, or at the bottom edge
        // when there is no toolbar.
        return $"bottom: {(HasToolbar ? 68 : 0)}px;";
    }
}
