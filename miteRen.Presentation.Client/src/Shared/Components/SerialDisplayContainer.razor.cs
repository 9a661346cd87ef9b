/*
 * Lets a user type two lines of text and send them to the POS customer display through the
 * injected IPosDisplayService. It also resets that display to its default view when the component
 * initializes and again when it is disposed. The text boxes are bound two-way to Line1 and Line2,
 * so TestDisplay sends whatever the boxes currently hold. When View is false only an empty div and
 * the style block render, but the resets on initialization and disposal still run.
 */
using miteRen.Core.Application.Client.Features.PosHardware.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Device.Common.Interfaces;
using miteRen.Device.Common.Enums;
using miteRen.Presentation.Client.Model.Register;
using MediatR;
using Microsoft.AspNetCore.Components;

namespace miteRen.Presentation.Client.Shared.Components;
public class SerialDisplayContainer : ComponentBase, IDisposable
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // View defaults to false here, so the editor only appears when the parent asks for it.
        if (View)
        {
            __builder.AddMarkupContent(0, "<label for=\"sendInvitation\" class=\"k-label k-form-label\">Prebrani podatki:</label>\r\n    ");
            __builder.OpenComponent<global::Telerik.Blazor.Components.TelerikTextBox>(1);
            __builder.AddComponentParameter(2, "Class", "readerArea");
            __builder.AddComponentParameter(3, "Id", "readData");
            // MaxLength is taken from the display service's CharsInLine, so each box limits input
            // to the width of one display line.
            __builder.AddComponentParameter(4, "MaxLength", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int?>(posDisplay.CharsInLine));
            __builder.AddComponentParameter(5, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Line1));
            // ValueChanged writes the edited text back into Line1. Together with Value and
            // ValueExpression, this forms a two-way binding that keeps the property and the box in
            // step.
            __builder.AddComponentParameter(6, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<string>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>((object)this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback((object)this, __value =>
            {
                Line1 = __value;
            }, Line1))));
            __builder.AddComponentParameter(7, "ValueExpression", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<string>>>(() => Line1));
            __builder.CloseComponent();
            __builder.AddMarkupContent(8, "\r\n    ");
            __builder.OpenComponent<global::Telerik.Blazor.Components.TelerikTextBox>(9);
            __builder.AddComponentParameter(10, "Class", "readerArea");
            __builder.AddComponentParameter(11, "Id", "readData");
            __builder.AddComponentParameter(12, "MaxLength", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int?>(posDisplay.CharsInLine));
            __builder.AddComponentParameter(13, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Line2));
            __builder.AddComponentParameter(14, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<string>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>((object)this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback((object)this, __value =>
            {
                Line2 = __value;
            }, Line2))));
            __builder.AddComponentParameter(15, "ValueExpression", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Linq.Expressions.Expression<System.Func<string>>>(() => Line2));
            __builder.CloseComponent();
            __builder.AddMarkupContent(16, "\r\n    ");
            __builder.OpenComponent<miteRen.Common.UI.Shared.Components.Buttons.SWhiteButton>(17);
            // The click callback is created with this component as receiver, so Blazor awaits
            // TestDisplay and then re-renders the component.
            __builder.AddComponentParameter(18, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object)this, new Func<Task>(TestDisplay))));
            __builder.AddAttribute(19, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2) =>
            {
                __builder2.AddContent(20, " Display");
            }
            ));
            __builder.CloseComponent();
        }
        else
        {
            __builder.AddMarkupContent(21, "<div></div>");
        }

        __builder.AddMarkupContent(22, "<style>\r\n    .readerArea {\r\n        height: 100%;\r\n        width: 100%;\r\n    }\r\n</style>");
    }

    [CascadingParameter]
    private RegisterInvoiceViewModel InvoiceModel { get; set; } = default!;

    /// <summary>
    /// Line1 and Line2 are not parameters, so only the bound text boxes change them. Both start
    /// empty, and sending them right away passes two empty lines.
    /// </summary>
    public string Line1 { get; set; } = string.Empty;
    public string Line2 { get; set; } = string.Empty;

    [Parameter]
    public bool View { get; set; }

    [Inject]
    private IMediator mediator { get; set; } = default!;

    [Inject]
    private IPosDisplayService posDisplay { get; set; } = default!;

    /// <summary>
    /// Resets the customer display as this component starts, so text left by an earlier screen does
    /// not stay visible while the editor is open.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        await posDisplay.ShowDefaultView();
    }

    /// <summary>
    /// Returns the service's task rather than awaiting it, so the button's click handling waits for
    /// the display write to complete.
    /// </summary>
    private Task TestDisplay()
    {
        return posDisplay.DisplayInLine(Line1, Line2, null);
    }

    /// <summary>
    /// Resets the display when the component is removed, so test text typed here does not stay on
    /// the customer display after the user leaves.
    /// </summary>
    public void Dispose()
    {
        posDisplay.ShowDefaultView();
    }

}
