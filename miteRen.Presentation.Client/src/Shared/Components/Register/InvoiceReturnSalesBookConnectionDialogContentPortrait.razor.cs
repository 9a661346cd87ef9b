/*
 * Provides a form for linking a return to a sales-book invoice. It has an invoice number, a set
 * number (Slovenia only), a serial number and a date or date-time picker. Every input writes
 * straight into one shared Model through its ValueChanged callback, and GetComponentData hands
 * that same instance back. The country comes from the loaded common parameters and falls back to
 * Slovenia. IsValid applies per-country format checks, stores a flag for each field, turns on
 * error display and re-renders, so the error lines show only after the first IsValid call.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;
using miteRen.Common.UI.Shared.Components.Controls;
using miteRen.Presentation.Client.Model.Register;
using GeneratedLocalization.miteRen.Infrastructure.Client;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public partial class InvoiceReturnSalesBookConnectionDialogContentPortrait : ComponentBase, IComponentDataProvider, IComponentDataValidator
{
    /// <summary>
    /// Exactly two digits: "07" matches, but "7" and "007" do not.
    /// </summary>
    private static readonly Regex SlovenianSetNumberRegex = new("^\\d{2}$", RegexOptions.Compiled);
    /// <summary>
    /// Four digits, a hyphen, then seven digits, as in "1234-0000567"; the anchors reject any extra
    /// characters.
    /// </summary>
    private static readonly Regex SlovenianSerialNumberRegex = new("^\\d{4}-\\d{7}$", RegexOptions.Compiled);
    /// <summary>
    /// Used for every country other than Slovenia: one to twenty digits, with no spaces or
    /// separators allowed.
    /// </summary>
    private static readonly Regex CroatianInvoiceNumberRegex = new("^\\d{1,20}$", RegexOptions.Compiled);
    /// <summary>
    /// Used for every country other than Slovenia: one to seven digits, so "12345678" fails.
    /// </summary>
    private static readonly Regex CroatianSerialNumberRegex = new("^\\d{1,7}$", RegexOptions.Compiled);

    /// <summary>
    /// Styled by the rule in Styles, which applies only inside the container element.
    /// </summary>
    private const string ErrorCssClass = "return-connection-error";

    private const string Styles = """
        <style>
            .return-sales-book-connection {
                display: flex;
                flex-direction: column;
                gap: 4px;
            }

            .return-sales-book-connection .return-connection-error {
                color: #D82C25;
                font-size: 14px;
                font-weight: 500;
            }
        </style>
        """;

    [Inject]
    private ClientLocalizer Loc { get; set; } = null!;

    [Inject]
    private ICommonParametersLoader ParametersLoader { get; set; } = null!;

    /// <summary>
    /// When CommonParameters is null, the Slovenian fields and validation rules apply.
    /// </summary>
    private Country Country => ParametersLoader.CommonParameters?.Country ?? Country.Slovenia;

    /// <summary>
    /// The single instance that the input callbacks change, IsValid reads and GetComponentData
    /// returns.
    /// </summary>
    private InvoiceVoidSalesBookConnectionModel Model { get; } = new();

    /// <summary>
    /// Stays false until IsValid first runs, so a new form shows no errors.
    /// </summary>
    private bool ShowValidationErrors { get; set; } = false;

    /// <summary>
    /// These flags start true and change only inside IsValid; typing does not refresh them, so
    /// errors stay shown until the next IsValid call.
    /// </summary>
    private bool InvoiceNumberValid { get; set; } = true;

    private bool SetNumberValid { get; set; } = true;

    private bool SerialNumberValid { get; set; } = true;

    private bool DateValid { get; set; } = true;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Decided anew on every render, so both the fields shown and the picker type follow the
        // current parameters.
        var isSlovenia = Country == Country.Slovenia;

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "return-sales-book-connection");

        builder.OpenComponent<SLabelTextBox>(2);
        builder.AddComponentParameter(3, "Label", Loc.GetInvoicesInvoiceVoidReturnSalesBookInvoiceNumber());
        builder.AddComponentParameter(4, "PlaceHolder", Loc.GetInvoicesInvoiceVoidReturnSalesBookInvoiceNumber());
        builder.AddComponentParameter(5, "Value", Model.InvoiceNumber);
        builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.InvoiceNumber = value));
        builder.CloseComponent();

        if (isSlovenia)
        {
            builder.OpenComponent<SLabelTextBox>(7);
            builder.AddComponentParameter(8, "Label", Loc.GetInvoicesInvoiceVoidReturnSalesBookSetNumber());
            builder.AddComponentParameter(9, "PlaceHolder", "00");
            builder.AddComponentParameter(10, "Value", Model.SetNumber);
            builder.AddComponentParameter(11, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.SetNumber = value));
            builder.CloseComponent();
        }

        builder.OpenComponent<SLabelTextBox>(12);
        builder.AddComponentParameter(13, "Label", Loc.GetInvoicesInvoiceVoidReturnSalesBookSerialNumber());
        // Only Slovenia gets a format hint, matching the hyphenated serial pattern.
        builder.AddComponentParameter(14, "PlaceHolder", isSlovenia ? "0000-0000000" : string.Empty);
        builder.AddComponentParameter(15, "Value", Model.SerialNumber);
        builder.AddComponentParameter(16, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Model.SerialNumber = value));
        builder.CloseComponent();

        // Slovenia gets a date-only picker and other countries a date-time picker; both write the
        // same InvoiceDate.
        if (isSlovenia)
        {
            builder.OpenComponent<SLabelDatePicker<DateTime?>>(17);
            builder.AddComponentParameter(18, "Label", Loc.GetInvoicesInvoiceVoidReturnSalesBookDate());
            builder.AddComponentParameter(19, "Value", Model.InvoiceDate);
            builder.AddComponentParameter(20, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => Model.InvoiceDate = value));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<SLabelDateTimePicker<DateTime?>>(21);
            builder.AddComponentParameter(22, "Label", Loc.GetInvoicesInvoiceVoidReturnSalesBookDate());
            builder.AddComponentParameter(23, "Value", Model.InvoiceDate);
            builder.AddComponentParameter(24, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => Model.InvoiceDate = value));
            builder.CloseComponent();
        }

        // Each failed field adds its own message; a bad date shows the general
        // all-fields-mandatory text.
        if (ShowValidationErrors)
        {
            if (!InvoiceNumberValid)
            {
                builder.OpenElement(25, "span");
                builder.AddAttribute(26, "class", ErrorCssClass);
                builder.AddContent(27, Loc.GetInvoicesInvoiceVoidSalesBookInvoiceNumberError());
                builder.CloseElement();
            }

            if (!SetNumberValid)
            {
                builder.OpenElement(28, "span");
                builder.AddAttribute(29, "class", ErrorCssClass);
                builder.AddContent(30, Loc.GetInvoicesInvoiceVoidSalesBookSetNumberFormat());
                builder.CloseElement();
            }

            if (!SerialNumberValid)
            {
                builder.OpenElement(31, "span");
                builder.AddAttribute(32, "class", ErrorCssClass);
                builder.AddContent(33, Loc.GetInvoicesInvoiceVoidSalesBookSerialNumberFormat());
                builder.CloseElement();
            }

            if (!DateValid)
            {
                builder.OpenElement(34, "span");
                builder.AddAttribute(35, "class", ErrorCssClass);
                builder.AddContent(36, Loc.GetInvoicesInvoiceVoidSalesBookAllFieldsMandatory());
                builder.CloseElement();
            }
        }

        builder.CloseElement();

        // The style block is added as raw markup after the container on every render.
        builder.AddMarkupContent(38, Styles);
    }

    public Task<object?> GetComponentData() => Task.FromResult<object?>(Model);

    public async Task<bool> IsValid()
    {
        ShowValidationErrors = true;
        // The date rule is the same for every country: a missing value or DateTime.MinValue fails.
        DateValid = Model.InvoiceDate.HasValue && Model.InvoiceDate != DateTime.MinValue;

        if (Country == Country.Slovenia)
        {
            // For Slovenia the invoice number only needs to be non-blank; any characters are
            // accepted.
            InvoiceNumberValid = !string.IsNullOrWhiteSpace(Model.InvoiceNumber);
            SetNumberValid = SlovenianSetNumberRegex.IsMatch(Model.SetNumber);
            SerialNumberValid = SlovenianSerialNumberRegex.IsMatch(Model.SerialNumber);
        }
        else
        {
            InvoiceNumberValid = CroatianInvoiceNumberRegex.IsMatch(Model.InvoiceNumber);
            // The set number is not shown outside Slovenia, so it is forced valid and no error for
            // a hidden field can appear.
            SetNumberValid = true;
            SerialNumberValid = CroatianSerialNumberRegex.IsMatch(Model.SerialNumber);
        }

        // Re-renders so the error lines appear before the result goes back to the caller.
        await InvokeAsync(StateHasChanged);

        // Valid only when all four flags hold; for example, a correct date with a serial of "123"
        // fails in Slovenia.
        return InvoiceNumberValid && SetNumberValid && SerialNumberValid && DateValid;
    }
}
