/*
 * Lets the user pick an invoice output type, labelled with localized enum names. Picking one
 * stores it and builds a submitting Continue button. The cascaded dialog instance, when present,
 * is closed with the chosen output and that button. Otherwise the button goes to the flexible
 * dialog context's result callback, and that host reads the stored choice through
 * GetComponentData.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;
using miteRen.Common.Localization.Services;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Components.Dialog;
using Microsoft.AspNetCore.Components;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public partial class InvoiceOutputSelectionDialogContent : IComponentDataProvider
{
    [Inject]
    private EnumLocalizer EnumLoc { get; set; }

    private Dictionary<InvoiceOutputType, string> LocalizedOutputs { get; set; } = new();

    [Parameter]
    public bool EmailAvailable { get; set; }

    [CascadingParameter]
    private SDialogInstance DialogInstance { get; set; }

    [CascadingParameter]
    private FlexibleDialogContext FlexibleDialogContext { get; set; }

    private InvoiceOutputType SelectedInvoiceOutput { get; set; }

    protected override void OnInitialized()
    {
        // A null map from the localizer becomes an empty one, so every label falls back to the
        // enum member name.
        LocalizedOutputs = EnumLoc.GetLocalizedEnum<InvoiceOutputType>() ?? new();
    }

    private string GetOutputText(InvoiceOutputType output)
    {
        return LocalizedOutputs.GetValueOrDefault(output, output.ToString());
    }

    private async Task SelectOutput(InvoiceOutputType output)
    {
        SelectedInvoiceOutput = output;

        var result = new SDialogButton
        {
            ButtonId = SDialogButtonId.Continue,
            Submit = true
        };

        // The dialog instance takes precedence, and the return keeps the flexible context from
        // also receiving a result.
        if (DialogInstance is not null)
        {
            DialogInstance.Close(SDialogResult.Ok((object)output, result));
            return;
        }

        if (FlexibleDialogContext?.SetResult is not null)
            await FlexibleDialogContext.SetResult(result);
    }

    public Task<object> GetComponentData()
    {
        // Before any selection this yields the enum's default value.
        return Task.FromResult((object)SelectedInvoiceOutput);
    }
}
