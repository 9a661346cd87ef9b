/*
 * Provides the form shown inside the description dialog: two labeled four-row text areas for the
 * header and footer text. Each area's ValueChanged writes the typed text straight into the
 * ViewModel parameter object. GetComponentData later returns that same object, so the hosting
 * dialog reads the edited values from it.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Common.Interfaces;
using miteRen.Common.UI.Shared.Components.Controls;
using miteRen.Presentation.Client.Model.Invoice;
using miteRen.Presentation.Client.Model.Register;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.Blazor;

namespace miteRen.Presentation.Client.Shared.Components.Description;

public class DescriptionDialogContent : ComponentBase, IComponentDataProvider
{
    #region Dependency Injection

    [Inject] private ClientLocalizer Loc { get; set; }

    #endregion

    #region Parameters

    /// <summary>
    /// Gets or sets the prefilled values for the dialog form.
    /// </summary>
    [Parameter] public InvoiceAdditionalDataModel ViewModel { get; set; } = new();

    #endregion

    #region Rendering

    private const string DialogStyle = """
        <style>
            .dialog-title {
                padding: 12px 0px;
            }
        </style>
        """;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "h6");
        builder.AddAttribute(1, "class", "dialog-title");
        builder.AddContent(2, Loc.GetInvoicesAddDescriptionAlt());
        builder.CloseElement();

        builder.OpenComponent<SLabelTextArea>(3);
        builder.AddComponentParameter(4, "Label", Loc.GetInvoicesDescriptionHeader());
        builder.AddComponentParameter(5, "ResizeMode", TextAreaResizeMode.Auto);
        builder.AddComponentParameter(6, "Rows", (int?)4);
        builder.AddComponentParameter(7, "Value", ViewModel.HeaderDescription);
        // This mutates the instance the caller passed in, not a copy, so that object reflects
        // edits as they arrive.
        builder.AddComponentParameter(8, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ViewModel.HeaderDescription = value));
        builder.CloseComponent();

        builder.OpenComponent<SLabelTextArea>(9);
        builder.AddComponentParameter(10, "Label", Loc.GetInvoicesDescriptionFooter());
        builder.AddComponentParameter(11, "ResizeMode", TextAreaResizeMode.Auto);
        builder.AddComponentParameter(12, "Rows", (int?)4);
        builder.AddComponentParameter(13, "Value", ViewModel.FooterDescription);
        builder.AddComponentParameter(14, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ViewModel.FooterDescription = value));
        builder.CloseComponent();

        builder.AddMarkupContent(15, DialogStyle);
    }

    #endregion

    #region Methods

    /// <summary>
    /// Returns the parameter instance itself, so the caller gets the edited header and footer
    /// values. If no ViewModel parameter was passed, this is the default instance created by the
    /// property initializer.
    /// </summary>
    public async Task<object?> GetComponentData()
    {
        return await Task.FromResult(ViewModel);
    }

    #endregion
}
