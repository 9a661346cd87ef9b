/*
 * Shows a large text area where the user types a reason for printing a document copy, and hands
 * that text to a hosting dialog through GetComponentData and IsValid. Value is bound two-way to
 * the text area. IsValid reports success only when the text is non-empty and raises an error toast
 * otherwise.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.Blazor.Components;
using Telerik.Blazor;
using miteRen.Common.Interfaces;
using miteRen.Presentation.Client.Services;
using miteRen.Presentation.Client.Model.Toast;
using GeneratedLocalization.miteRen.Infrastructure.Client;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public class DocumentCopy : ComponentBase, IComponentDataProvider, IComponentDataValidator
{
    [Inject]
    private IToastService ToastService { get; set; } = null!;

    [Inject]
    private ClientLocalizer loc { get; set; } = null!;

    private string Value { get; set; } = string.Empty;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikTextArea>(0);
        builder.AddComponentParameter(1, "Class", "document-copy-textarea");
        builder.AddComponentParameter(2, "Placeholder", loc.GetInvoicesPrintReason());
        builder.AddComponentParameter(3, "Size", "lg");
        builder.AddComponentParameter(4, "Width", "100%");
        builder.AddComponentParameter(5, "ResizeMode", (TextAreaResizeMode?)TextAreaResizeMode.Auto);
        builder.AddComponentParameter(6, "Value", Value);
        builder.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<string>(this, new Action<string>(value => Value = value)));
        // Supplies the bound property as an expression alongside Value and ValueChanged, as Blazor
        // input components expect for two-way binding.
        builder.AddComponentParameter(8, "ValueExpression", (Expression<Func<string>>)(() => Value));
        builder.CloseComponent();
        builder.AddMarkupContent(9, "\r\n\r\n\r\n");
        // Fixes the outer text area at 175px, and lets the inner input fill that height by lifting
        // its min and max height limits.
        builder.AddMarkupContent(10, "<style>\r\n    .document-copy-textarea {\r\n        height: 175px;\r\n    }\r\n\r\n    .document-copy-textarea .k-input-inner {\r\n        height: 100%;\r\n        min-height: 0;\r\n        max-height: none;\r\n    }\r\n</style>");
    }

    public async Task<object?> GetComponentData() => await Task.FromResult(Value);

    public Task<bool> IsValid()
    {
        // Existing toasts are cleared first so an earlier missing-reason error does not linger
        // after a retry with text entered.
        ToastService.Clear();
        // IsNullOrEmpty treats a reason made only of spaces as filled in, so such text passes.
        if (string.IsNullOrEmpty(Value))
        {
            ToastService.Error(loc.GetInvoicesPrintReasonMandatory(), 
                    options => 
                    { 
                        // Sets a zero Duration for this error toast instead of leaving the toast
                        // service's default.
                        options.Duration = TimeSpan.Zero;
                    });
        }
        return Task.FromResult(!string.IsNullOrEmpty(Value));
    }
}
