/*
 * Shows a radio group of the localized PosInputMode values and stores the chosen mode through
 * IViewSettingsService. On initialization the options are built from the enum localizer, then the
 * current mode is loaded and preselected. The value is two-way bound to InputMode, and OnChange
 * writes the mode back.
 */
using System.Linq.Expressions;
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.Blazor.Components;
using Telerik.DataSource;
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Common.Enumerations;
using miteRen.Common.Localization.Services;
using miteRen.Common.Models;

namespace miteRen.Presentation.Client.Shared.Components.Startup;

public partial class ViewSettingsContainer : ComponentBase
{
    [Inject] private IMediator Mediator { get; set; } = null!;
    [Inject] private miteRen.Core.Application.Client.Services.IViewSettingsService ViewSettings { get; set; } = null!;
    [Inject] private EnumLocalizer EnumLoc { get; set; } = null!;
    [Inject] private ClientLocalizer Loc { get; set; } = null!;
    
    [Parameter] public EventCallback OnNavigationClicked { get; set; }

    /// <summary>
    /// Kept as an int because the radio group's values are the integer IdTextModel.Id. It is cast
    /// to and from PosInputMode at the service boundary.
    /// </summary>
    private int InputMode { get; set; }

    private List<IdTextModel> InputTypeData { get; set; } = new();

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "b");
        builder.AddAttribute(1, "class", "k-label k-form-label");
        builder.AddContent(2, Loc.GetSettingsInputType());
        builder.CloseElement();
        builder.AddMarkupContent(3, "\r\n");
        builder.OpenComponent<TelerikRadioGroup<IdTextModel, int>>(4);
        builder.AddComponentParameter(5, "Data", InputTypeData);
        builder.AddComponentParameter(6, "ValueField", "Id");
        builder.AddComponentParameter(7, "TextField", "Text");
        builder.AddComponentParameter(8, "OnChange", EventCallback.Factory.Create<object>(this, OnInputTypeChanged));
        builder.AddComponentParameter(9, "Value", InputMode);
        builder.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<int>(this, value => InputMode = value));
        // ValueExpression lets the radio group identify the bound field alongside Value and
        // ValueChanged.
        builder.AddComponentParameter(11, "ValueExpression", (Expression<Func<int>>)(() => InputMode));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        var localizedDocumentStatuses = EnumLoc.GetLocalizedEnum<DocumentStatus>();
        var localizedPosInputModes = EnumLoc.GetLocalizedEnum<PosInputMode>();

        if (localizedPosInputModes != null)
        {
            // Each option's Id is the enum's integer value. Entries without a localized text are
            // skipped, so no unlabeled option is shown.
            foreach (PosInputMode value in localizedPosInputModes.Keys)
            {
                localizedPosInputModes.TryGetValue(value, out var readableValue);

                if (readableValue != null)
                {
                    InputTypeData.Add(new IdTextModel((int)value, readableValue));
                }
            }
        }

        // Loaded after the options are built, so the stored mode can preselect one of them.
        var inputMode = await ViewSettings.GetInputMode();
        InputMode = (int) inputMode;
    }

    /// <summary>
    /// Ignores the change argument and saves InputMode, which the ValueChanged callback keeps
    /// current.
    /// </summary>
    private Task OnInputTypeChanged()
    {
        return ViewSettings.SetInputMode((PosInputMode)InputMode);
    }
}
