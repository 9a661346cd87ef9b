/*
 * Shows a company's details as a read-only two-column form. OnInitializedAsync loads the data once
 * from the company info provider and keeps it in the CompanyInfo object, which every input reads
 * and writes back to. BuildRenderTree builds the markup by hand. The left column has seven
 * labelled text boxes. The right column has six text boxes plus a labelled VAT liability checkbox.
 * A style block is appended after both columns. Every input gets Enabled set to false, but each
 * still has a ValueChanged callback that assigns to the matching CompanyInfo property.
 */
using System.Linq.Expressions;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common.DTOs;
using miteRen.Common.UI.Shared.Components.Controls;
using miteRen.Core.Application.Client.Services;
using Telerik.Blazor.Components;

namespace miteRen.Presentation.Client.Shared.Components;

public class CompanyInformation : ComponentBase
{
    /// <summary>
    /// Added as raw markup at the end of each render. Left and Right are both capped at half the
    /// width and floated left, so the two columns sit side by side.
    /// </summary>
    private const string Styles = @"<style>
    .Left {
        width: auto;
        max-width: 50%;
        padding-right: 10px;
        float: left;
    }

    .Right {
        width: auto;
        max-width: 50%;
        padding-left: 10px;
        float: left;
    }

    .CompanyInfo {
        display: grid;
        height: fit-content;
    }

    .Label {
        display: inline-block;
        padding-top: 15px;
        padding-bottom: 5px;
    }
</style>";

    [Inject]
    private ClientLocalizer Loc { get; set; } = null!;

    [Inject]
    private ICompanyInfoProvider CompanyInfoProvider { get; set; } = null!;

    /// <summary>
    /// Starts as an empty DTO so that a render before loading finishes still has an object to bind
    /// to.
    /// </summary>
    private CompanyInfoDto CompanyInfo { get; set; } = new();

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        var companyInfo = await CompanyInfoProvider.GetCompanyInfo();
        // If the provider returns null, an empty DTO is kept so rendering never dereferences null.
        CompanyInfo = companyInfo ?? new CompanyInfoDto();
    }

    /// <summary>
    /// Sequence numbers are fixed literals: 1–11 for the left column, 20–37 for the right and 40
    /// for the styles. They must stay constant per call site so the renderer can diff renders
    /// correctly.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");

        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "Left");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "CompanyInfo");
        // Each field gets its own outer sequence number, and AddTextBox wraps it in a region, so
        // the inner numbers 0–5 can repeat safely across calls.
        AddTextBox(builder, 5, Loc.GetSettingsCompanyInformationName(), CompanyInfo.Name, value => CompanyInfo.Name = value);
        AddTextBox(builder, 6, Loc.GetSettingsCompanyInformationAddress(), CompanyInfo.Address, value => CompanyInfo.Address = value);
        AddTextBox(builder, 7, Loc.GetSettingsCompanyInformationPostalCode(), CompanyInfo.PostalCode, value => CompanyInfo.PostalCode = value);
        AddTextBox(builder, 8, Loc.GetSettingsCompanyInformationWebsite(), CompanyInfo.Website, value => CompanyInfo.Website = value);
        AddTextBox(builder, 9, Loc.GetSettingsCompanyInformationTel(), CompanyInfo.TelephoneNumber, value => CompanyInfo.TelephoneNumber = value);
        AddTextBox(builder, 10, Loc.GetSettingsCompanyInformationCountryCode(), CompanyInfo.CountryCode, value => CompanyInfo.CountryCode = value);
        AddTextBox(builder, 11, Loc.GetSettingsCompanyInformationVAT(), CompanyInfo.VATNumber, value => CompanyInfo.VATNumber = value);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "Right");
        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "class", "CompanyInfo");
        AddTextBox(builder, 24, Loc.GetSettingsCompanyInformationLongName(), CompanyInfo.LongName, value => CompanyInfo.LongName = value);
        AddTextBox(builder, 25, Loc.GetSettingsCompanyInformationStreetNumber(), CompanyInfo.StreetNumber, value => CompanyInfo.StreetNumber = value);
        AddTextBox(builder, 26, Loc.GetSettingsCompanyInformationCity(), CompanyInfo.City, value => CompanyInfo.City = value);
        AddTextBox(builder, 27, Loc.GetSettingsCompanyInformationEmail(), CompanyInfo.Email, value => CompanyInfo.Email = value);
        AddTextBox(builder, 28, Loc.GetSettingsCompanyInformationIBAN(), CompanyInfo.IBANBankNumber, value => CompanyInfo.IBANBankNumber = value);
        AddTextBox(builder, 29, Loc.GetSettingsCompanyInformationRegistrationNumber(), CompanyInfo.RegistrationNumber, value => CompanyInfo.RegistrationNumber = value);

        builder.OpenElement(30, "span");
        builder.AddAttribute(31, "class", "Label");
        builder.AddContent(32, Loc.GetSettingsCompanyInformationVATLiability());
        builder.CloseElement();

        // Value, ValueChanged and ValueExpression are passed together, as a two-way binding would
        // pass them. The expression identifies the bound property.
        builder.OpenComponent<TelerikCheckBox<bool>>(33);
        builder.AddComponentParameter(34, "Enabled", false);
        builder.AddComponentParameter(35, "Value", CompanyInfo.VATLiability);
        builder.AddComponentParameter(36, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => CompanyInfo.VATLiability = value));
        builder.AddComponentParameter(37, "ValueExpression", (Expression<Func<bool>>)(() => CompanyInfo.VATLiability));
        builder.CloseComponent();

        // Closes the right inner div, the right column and the outer wrapper, in that order.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(40, Styles);
    }

    /// <summary>
    /// Opens a region at the given sequence so this method's local numbers 0–5 are scoped per call.
    /// A fixed width of 300px keeps the columns aligned.
    /// </summary>
    private void AddTextBox(RenderTreeBuilder builder, int sequence, string label, string value, Action<string> setValue)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<SLabelTextBox>(0);
        builder.AddComponentParameter(1, "Enabled", false);
        builder.AddComponentParameter(2, "Width", "300px");
        builder.AddComponentParameter(3, "Label", label);
        builder.AddComponentParameter(4, "Value", value);
        builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
        builder.CloseComponent();
        builder.CloseRegion();
    }
}
