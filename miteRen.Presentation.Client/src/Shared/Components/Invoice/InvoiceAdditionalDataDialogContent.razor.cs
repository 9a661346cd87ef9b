/*
 * Renders the edit area of a dialog for an invoice's additional header and footer text, using two
 * Telerik text areas stacked in a top/bottom layout. Each text area shows one description from
 * ViewModel and writes every change straight back into it. Both are disabled while
 * ViewModel.IsReadOnly is set. GetComponentData hands back that same ViewModel, so a host holding
 * this component as IComponentDataProvider can read the edited text. Labels and placeholders come
 * from the injected localizer.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using miteRen.Common.Interfaces;
using miteRen.Common.UI.Shared.Components.Controls;
using miteRen.Common.UI.Shared.Model;
using miteRen.Presentation.Client.Model.Invoice;
using System.Linq.Expressions;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace miteRen.Presentation.Client.Shared.Components.Invoice;

public class InvoiceAdditionalDataDialogContent : ComponentBase, IComponentDataProvider
{
    [Inject] private ClientLocalizer Loc { get; set; }

    /// <summary>
    /// Defaults to a fresh empty model, so rendering and GetComponentData work even when the parent
    /// passes none. The inputs assign properties on this object, so a model supplied by the parent
    /// is edited in place and the parent sees the changes without calling GetComponentData.
    /// </summary>
    [Parameter]
    public InvoiceAdditionalDataModel ViewModel { get; set; } = new InvoiceAdditionalDataModel();

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.OpenElement(1, "span");
        __builder.AddAttribute(2, "class", "sectionTitle");
        __builder.AddContent(3, Loc.GetDialogsAdditionalDataDescription());
        __builder.CloseElement();
        __builder.AddMarkupContent(4, "\r\n    ");
        __builder.OpenComponent<miteRen.Common.UI.Shared.Layout.TopBottomLayout.TopBottomLayout>(5);
        __builder.AddAttribute(6, "TopContent", (RenderFragment)((__builder2) =>
        {
            __builder2.OpenElement(7, "div");
            __builder2.AddAttribute(8, "class", "DescriptionTextArea");
            __builder2.OpenComponent<TelerikTextArea>(9);
            // Enabled is recomputed on each render, so toggling IsReadOnly takes effect at the
            // next render of this component.
            __builder2.AddComponentParameter(10, "Enabled", !ViewModel.IsReadOnly);
            __builder2.AddComponentParameter(11, "Class", "TextArea");
            __builder2.AddComponentParameter(12, "Placeholder", Loc.GetDialogsAdditionalDataHeader());
            __builder2.AddComponentParameter(13, "Size", "lg");
            __builder2.AddComponentParameter(14, "ResizeMode", (TextAreaResizeMode?)TextAreaResizeMode.Auto);
            __builder2.AddComponentParameter(15, "Value", ViewModel.HeaderDescription);
            // ValueChanged assigns the new text into ViewModel, and ValueExpression names the same
            // property so the text area can identify the bound field, for example for form
            // validation.
            __builder2.AddComponentParameter(16, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ViewModel.HeaderDescription = value));
            __builder2.AddComponentParameter(17, "ValueExpression", (Expression<Func<string>>)(() => ViewModel.HeaderDescription));
            __builder2.CloseComponent();
            __builder2.CloseElement();
        }));
        __builder.AddAttribute(18, "BottomContent", (RenderFragment)((__builder2) =>
        {
            __builder2.OpenElement(19, "div");
            __builder2.AddAttribute(20, "class", "DescriptionTextArea");
            __builder2.OpenComponent<TelerikTextArea>(21);
            __builder2.AddComponentParameter(22, "Enabled", !ViewModel.IsReadOnly);
            __builder2.AddComponentParameter(23, "Class", "TextArea");
            __builder2.AddComponentParameter(24, "Placeholder", Loc.GetDialogsAdditionalDataFooter());
            __builder2.AddComponentParameter(25, "Size", "lg");
            __builder2.AddComponentParameter(26, "ResizeMode", (TextAreaResizeMode?)TextAreaResizeMode.Auto);
            __builder2.AddComponentParameter(27, "Value", ViewModel.FooterDescription);
            __builder2.AddComponentParameter(28, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ViewModel.FooterDescription = value));
            __builder2.AddComponentParameter(29, "ValueExpression", (Expression<Func<string>>)(() => ViewModel.FooterDescription));
            __builder2.CloseComponent();
            __builder2.CloseElement();
        }));
        __builder.CloseComponent();
        __builder.CloseElement();
        __builder.AddMarkupContent(30, "\r\n\r\n\r\n");
        // The .k-input.k-textarea.TextArea and textarea.k-input-inner rules target Telerik's own
        // textarea classes. They fix the inner box at 175px inside the 200px container and shift
        // it up by half its height from 40% down.
        __builder.AddMarkupContent(31, "<style>\r\n    .sectionTitle {\r\n        font-size: 16px;\r\n        font-weight: 500;\r\n        line-height: 50px;\r\n    }\r\n\r\n    .DescriptionTextArea {\r\n        height: 200px;\r\n        min-height: 200px;\r\n        max-height: 200px;\r\n        float: left;\r\n        width:100%;\r\n\r\n    }\r\n\r\n    .TextArea {\r\n        height: 200px;\r\n        min-height: 200px;\r\n        max-height: 200px;\r\n        font-size: 14px;\r\n    }\r\n\r\n    .k-input.k-textarea.TextArea {\r\n        height: auto;\r\n        min-height: 175px;\r\n        max-height: 175px;\r\n        margin: 0;\r\n        top: 40%;\r\n        -ms-transform: translateY(-50%);\r\n        transform: translateY(-50%);\r\n    }\r\n\r\n    textarea.k-input-inner {\r\n        margin: 0;\r\n        min-height: 175px;\r\n        max-height: 175px;\r\n    }\r\n</style>");
    }

    /// <summary>
    /// Task.FromResult completes at once, so the returned task is already finished. Its result is
    /// the live ViewModel object holding the user's edits, not a snapshot.
    /// </summary>
    public async Task<object?> GetComponentData()
    {
        return await Task.FromResult(ViewModel);
    }
}
