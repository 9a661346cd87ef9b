/*
 * Renders a customer (legal person) card for an invoice and checks its data against a business
 * directory lookup. Read-only mode shows a collapsible card listing the customer's details.
 * Editable mode shows a clickable card that opens a selection dialog, a close icon that clears the
 * customer, and a warning button when the directory record differs from the entered data. Every
 * save goes through SaveLegalPersonToInvoice, which updates the cascaded invoice model and then
 * re-runs validation. Validation state is kept in this component and guarded by a key and a
 * version counter, so a slow lookup cannot overwrite the result of a newer one.
 */
using AutoMapper;
using miteRen.Common.DTOs;
using miteRen.Common.Enumerations;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Components.Card;
using miteRen.Core.Application.Client.Features.RPC.BusinessDirectory.Queries;
using miteRen.Core.Domain.Client.Exceptions;
using miteRen.Presentation.Client.Model.Register;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MediatR;
using GeneratedLocalization.miteRen.Infrastructure.Client;

namespace miteRen.Presentation.Client.Shared.Components.LegalPerson;

public class LegalPersonCard : ComponentBase
{
    private const string UsersIcon = "<img src=\"_content/miteRen.Common.UI/ico/users.svg\">";

    /// <summary>
    /// The :has rules keep the card's background white while the close icon or warning button is
    /// hovered, so the hover effect does not suggest that clicking would open the card's dialog.
    /// </summary>
    private const string ComponentStyles = """
        <style>
            .legalperson-content {
                flex: 1 1 auto !important;
                min-width: 0;
            }

            .legalperson-actions {
                gap: 8px;
            }

            .legalperson-directory-warning {
                display: inline-flex;
                flex: 0 0 18px;
                align-items: center;
                justify-content: center;
                width: 18px;
                height: 18px;
                border-radius: 50%;
                background-color: #ED964E;
                border: 0;
                color: white;
                cursor: pointer;
                font-family: inherit;
                font-size: 14px;
                font-weight: 600;
                line-height: 1;
                padding: 0;
            }

            .legalperson-directory-warning:hover {
                background-color: #EA832E;
            }

            .legalperson-directory-warning:focus-visible {
                outline: 2px solid #0072BC;
                outline-offset: 2px;
            }

            .legalperson-close-icon {
                cursor: pointer;
            }

            .legalperson-close-icon:hover {
                cursor: pointer;
                background-color: #f5f5f5;
            }

            .s-card-list .s-card.s-card-title-button.legalperson-card:has(.legalperson-close-icon:hover),
            .s-card-list .s-card.s-card-title-button.legalperson-card:has(.legalperson-directory-warning:hover) {
                background-color: white;
                cursor: default;
            }

            .legalperson-readonly-title {
                min-width: 0;
                font-weight: 500;
            }

            .legalperson-readonly-fields {
                flex-direction: column !important;
                align-items: stretch !important;
            }

            .legalperson-readonly-row {
                width: 100%;
                min-width: 0;
                overflow-wrap: anywhere;
            }

            .legalperson-readonly-name {
                font-weight: 500;
            }
        </style>
        """;

    /// <summary>
    /// The LegalPerson parameter takes precedence; the invoice document's customer is the fallback
    /// when no parameter is supplied.
    /// </summary>
    private LegalPersonDto CurrentLegalPerson => LegalPerson ?? InvoiceModel?.Document.LegalPerson;
    private bool HasBusinessDirectoryMismatch { get; set; }
    private BusinessDirectoryDto BusinessDirectoryLegalPerson { get; set; }
    /// <summary>
    /// Field snapshot of the customer from the last lookup that was started, used to skip repeat
    /// lookups for unchanged data.
    /// </summary>
    private string LastValidationKey { get; set; }
    /// <summary>
    /// Incremented each time validation starts or is reset, so a lookup that finishes after a newer
    /// one can tell its result is stale.
    /// </summary>
    private int ValidationVersion { get; set; }
    
    /// <summary>
    /// The actions column is 0 wide when there is no named customer to act on, 24px for the close
    /// icon alone, and 56px when the warning button is also shown.
    /// </summary>
    private string Content3Width => CurrentLegalPerson != null && !string.IsNullOrEmpty(CurrentLegalPerson.Name) 
        ? (HasBusinessDirectoryMismatch ? "56px" : "24px") 
        : "0";
    
    [Parameter] public miteRen.Common.DTOs.LegalPersonDto LegalPerson { get; set; }
    [Parameter] public bool ReadOnly { get; set; }
    [CascadingParameter] public RegisterInvoiceViewModel InvoiceModel { get; set; }
    [Inject] private IMediator Mediator { get; set; }
    [Inject] private IMapper Mapper { get; set; }
    [Inject] private FlexibleDialogService DialogService { get; set; }
    [Inject] private ClientLocalizer Loc { get; set; }
    [Parameter] public bool Collapsible { get; set; } = true;

    /// <summary>
    /// Render-tree sequence numbers are fixed per source position so Blazor can diff renders, and
    /// each branch uses its own range.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (ReadOnly)
        {
            builder.OpenComponent<SCollapsableCard>(0);
            builder.AddComponentParameter(1, "Collapsible", Collapsible);
            builder.AddComponentParameter(2, "HeaderContent1Width", "24px");
            builder.AddComponentParameter(3, "HeaderContent2Class", "content2-left legalperson-readonly-title");
            builder.AddAttribute(4, "HeaderContent1", new RenderFragment(header => header.AddMarkupContent(5, UsersIcon)));
            builder.AddAttribute(6, "HeaderContent2", new RenderFragment(header => header.AddContent(7, Loc.GetLegalPersonsCustomer())));
            builder.AddAttribute(8, "CollapsibleContent", new RenderFragment(BuildReadOnlyContent));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<SCard>(24);
            builder.AddComponentParameter(25, "CardClass", "legalperson-card");
            builder.AddComponentParameter(26, "Content1Class", "scard-icon");
            builder.AddComponentParameter(27, "Content1Width", "24px");
            builder.AddComponentParameter(28, "Content2Class", "content2-left legalperson-content");
            builder.AddComponentParameter(29, "Content3Class", "legalperson-actions");
            builder.AddComponentParameter(30, "Content3Width", Content3Width);
            builder.AddComponentParameter(31, "OnClick", EventCallback.Factory.Create(this, OnClicked));
            builder.AddAttribute(32, "Content1", new RenderFragment(content => content.AddMarkupContent(33, UsersIcon)));
            builder.AddAttribute(34, "Content2", new RenderFragment(BuildEditableContent));
            builder.AddAttribute(40, "Content3", new RenderFragment(BuildEditableActions));
            builder.CloseComponent();
        }

        // The style block is emitted in both modes, after the card.
        builder.AddMarkupContent(54, ComponentStyles);
    }

    private void BuildReadOnlyContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<SCardSection>(9);
        builder.AddComponentParameter(10, "Class", "legalperson-readonly-fields");
        builder.AddAttribute(11, "ChildContent", new RenderFragment(BuildReadOnlyFields));
        builder.CloseComponent();
    }

    /// <summary>
    /// Each row is skipped when its value is blank, so a customer with only a name renders a single
    /// row.
    /// </summary>
    private void BuildReadOnlyFields(RenderTreeBuilder builder)
    {
        var legalPerson = CurrentLegalPerson;
        if (legalPerson == null)
        {
            return;
        }

        var country = GetCountry(legalPerson);
        AddReadOnlyRow(builder, 12, "legalperson-readonly-row legalperson-readonly-name", legalPerson.Name);
        AddReadOnlyRow(builder, 15, "legalperson-readonly-row", legalPerson.FullAddress);
        AddReadOnlyRow(builder, 18, "legalperson-readonly-row", legalPerson.FullPostalCode);
        AddReadOnlyRow(builder, 21, "legalperson-readonly-row", country);
    }

    /// <summary>
    /// Uses three consecutive sequence numbers starting at sequence, so callers space their
    /// starting values by 3 (12, 15, 18, 21) to keep every row's numbers distinct.
    /// </summary>
    private static void AddReadOnlyRow(RenderTreeBuilder builder, int sequence, string cssClass, string value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return;
        }

        builder.OpenElement(sequence, "div");
        builder.AddAttribute(sequence + 1, "class", cssClass);
        builder.AddContent(sequence + 2, value);
        builder.CloseElement();
    }

    /// <summary>
    /// A named customer shows only its name; otherwise a plus icon and an "add" label invite the
    /// user to pick one.
    /// </summary>
    private void BuildEditableContent(RenderTreeBuilder builder)
    {
        if (CurrentLegalPerson != null && !string.IsNullOrEmpty(CurrentLegalPerson.Name))
        {
            builder.OpenElement(35, "span");
            builder.AddContent(36, CurrentLegalPerson.Name);
            builder.CloseElement();
            return;
        }

        builder.AddMarkupContent(37, "<img class=\"card-action-icon\" src=\"_content/miteRen.Common.UI/ico/plus.svg\">\r\n                ");
        builder.OpenElement(38, "span");
        builder.AddContent(39, Loc.GetLegalPersonsAdd());
        builder.CloseElement();
    }

    /// <summary>
    /// Actions are rendered only for a named customer, matching the width rule in Content3Width.
    /// </summary>
    private void BuildEditableActions(RenderTreeBuilder builder)
    {
        if (CurrentLegalPerson == null || string.IsNullOrEmpty(CurrentLegalPerson.Name))
        {
            return;
        }

        if (HasBusinessDirectoryMismatch)
        {
            var warningText = Loc.GetLegalPersonsDataIsNotEqual();
            builder.OpenElement(41, "button");
            builder.AddAttribute(42, "type", "button");
            builder.AddAttribute(43, "class", "legalperson-directory-warning");
            builder.AddAttribute(44, "aria-label", warningText);
            builder.AddAttribute(45, "title", warningText);
            // Stopping propagation keeps this click from bubbling to the card, whose OnClick would
            // otherwise also open the selection dialog.
            builder.AddEventStopPropagationAttribute(46, "onclick", true);
            builder.AddAttribute(47, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnBusinessDirectoryWarningClicked));
            builder.AddContent(48, "!");
            builder.CloseElement();
        }

        builder.OpenElement(49, "img");
        builder.AddAttribute(50, "class", "legalperson-close-icon");
        builder.AddAttribute(51, "src", "_content/miteRen.Common.UI/ico/close-gray.svg");
        builder.AddEventStopPropagationAttribute(52, "onclick", true);
        builder.AddAttribute(53, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnDeleteClicked));
        builder.CloseElement();
    }

    /// <summary>
    /// Runs on every parameter update; the validation key inside ValidateCurrentLegalPerson keeps
    /// unchanged data from triggering another directory query.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        await ValidateCurrentLegalPerson();
    }

    /// <summary>
    /// The dialog is seeded from the invoice document's customer, mapped through the search DTO
    /// into the info DTO it expects. Nothing is saved unless the user confirms and the dialog
    /// returns a LegalPersonInfoDto.
    /// </summary>
    async Task OnClicked()
    {
        if (InvoiceModel == null)
        {
            return;
        }

        var dialogResult = await DialogService.Show<LegalPersonDialogContent>(
            p => p.Add("Partner", Mapper.Map<LegalPersonInfoDto>(Mapper.Map<LegalPersonSearchDto>(InvoiceModel.Document.LegalPerson))),
            opt =>
            {
                opt.Title = Loc.GetLegalPersonsCustomer();
                opt.BackgroundColor = "#F5F5F5";
                opt.FinalClass = "flexible-dialog-no-padding";
                opt.AddSaveButton(btn => btn.Class = "btn-full-width");
            });

        if (dialogResult?.HasConfirmed == true 
            && dialogResult.Data is LegalPersonInfoDto legalPerson)
        {
            await SaveLegalPersonToInvoice(legalPerson);
        }
    }

    private async Task OnDeleteClicked()
    {
        await SaveLegalPersonToInvoice(null);
    }

    /// <summary>
    /// The customer and directory record are captured before the await, so the dialog and the later
    /// update both use the values that were current when the button was clicked.
    /// </summary>
    private async Task OnBusinessDirectoryWarningClicked()
    {
        var legalPerson = CurrentLegalPerson;
        var businessDirectoryLegalPerson = BusinessDirectoryLegalPerson;
        if (!HasBusinessDirectoryMismatch || legalPerson == null || businessDirectoryLegalPerson == null)
        {
            return;
        }

        // Three content sections are added with numbers 1, 2 and 3, all receiving the same pair of
        // records.
        var dialogResult = await DialogService.Show(contents =>
            {
                AddBusinessDirectoryDialogContent(contents, 1, legalPerson, businessDirectoryLegalPerson);
                AddBusinessDirectoryDialogContent(contents, 2, legalPerson, businessDirectoryLegalPerson);
                AddBusinessDirectoryDialogContent(contents, 3, legalPerson, businessDirectoryLegalPerson);
            },
            options =>
            {
                options.Title = Loc.GetLegalPersonsDataIsNotEqual();
                options.AddConfirmCancelButton();
            });

        if (dialogResult?.HasConfirmed == true)
        {
            await ApplyBusinessDirectoryLegalPerson(legalPerson, businessDirectoryLegalPerson);
        }
    }

    /// <summary>
    /// Adds one LegalPersonBusinessDirectoryDialogContent section whose ContentNumber parameter
    /// tells it which section it is.
    /// </summary>
    private static void AddBusinessDirectoryDialogContent(
        FlexibleDialogContentCollection contents,
        int contentNumber,
        LegalPersonDto legalPerson,
        BusinessDirectoryDto businessDirectoryLegalPerson)
    {
        contents.Add<LegalPersonBusinessDirectoryDialogContent>(
            parameters =>
            {
                parameters.Add("ContentNumber", contentNumber);
                parameters.Add("LegalPerson", legalPerson);
                parameters.Add("BusinessDirectoryLegalPerson", businessDirectoryLegalPerson);
            });
    }

    /// <summary>
    /// Builds an updated customer from the current one with directory data applied over it. Id is
    /// restored after UpdateLegalPerson so the saved record still refers to the same customer.
    /// </summary>
    private async Task ApplyBusinessDirectoryLegalPerson(LegalPersonDto legalPerson, BusinessDirectoryDto businessDirectoryLegalPerson)
    {
        var updatedLegalPerson = Mapper.Map<LegalPersonInfoDto>(Mapper.Map<LegalPersonSearchDto>(legalPerson));
        updatedLegalPerson.UpdateLegalPerson(businessDirectoryLegalPerson);
        updatedLegalPerson.Id = legalPerson.Id;
        // Name prefers the directory's short name, then its full name, and keeps the existing name
        // when both are null.
        updatedLegalPerson.Name = businessDirectoryLegalPerson.ShortName ?? businessDirectoryLegalPerson.FullName ?? updatedLegalPerson.Name;

        if (businessDirectoryLegalPerson.Address != null)
        {
            updatedLegalPerson.Address = businessDirectoryLegalPerson.Address;
            // StreetNumber is cleared because the directory address replaces the whole address
            // line.
            updatedLegalPerson.StreetNumber = string.Empty;
        }

        // Splits at the first space only. For example, "1000 Ljubljana" gives PostCode "1000" and
        // City "Ljubljana", "1234 New Town" keeps "New Town" whole, and "1000" alone sets only
        // PostCode and leaves City as it was. The blank check above guarantees postalCodeParts[0]
        // exists.
        if (!string.IsNullOrWhiteSpace(businessDirectoryLegalPerson.PostalCode))
        {
            var postalCodeParts = businessDirectoryLegalPerson.PostalCode
                .Split(' ', 2, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

            updatedLegalPerson.PostCode = postalCodeParts[0];
            if (postalCodeParts.Length == 2)
            {
                updatedLegalPerson.City = postalCodeParts[1];
            }
        }

        updatedLegalPerson.SelectionType = LegalPersonSelectionType.Updated;

        // Passing Updated as an override stops GetSelectionType from recomputing the type from
        // ResponseType.
        await SaveLegalPersonToInvoice(updatedLegalPerson, LegalPersonSelectionType.Updated);
    }

    /// <summary>
    /// The single save path for select, apply and delete. The invoice model, its items container
    /// and its discount table are updated in that order, and validation runs last so the warning
    /// reflects the newly saved customer. Without an InvoiceModel nothing happens.
    /// </summary>
    private async Task SaveLegalPersonToInvoice(
        LegalPersonInfoDto legalPerson,
        LegalPersonSelectionType? selectionTypeOverride = null)
    {
        if (InvoiceModel == null)
        {
            return;
        }

        // Clearing always uses the Normal selection type. The document's LegalPerson is also set
        // to null directly after the model update.
        if (legalPerson == null)
        {
            await InvoiceModel.UpdateInvoiceLegalPerson(null, LegalPersonSelectionType.Normal);
            if (InvoiceModel.ItemsContainer != null)
            {
                InvoiceModel.ItemsContainer.OnLegalPersonChanged(null);
                InvoiceModel.ItemsContainer.UpdateLegalPerson(null);
            }
            InvoiceModel.Document.LegalPerson = null;
        }
        else
        {
            var selectionType = selectionTypeOverride ?? GetSelectionType(legalPerson);
            legalPerson.SelectionType = selectionType;

            await InvoiceModel.UpdateInvoiceLegalPerson(legalPerson, selectionType);
            if (InvoiceModel.ItemsContainer != null)
            {
                InvoiceModel.ItemsContainer.OnLegalPersonChanged(legalPerson);
                InvoiceModel.ItemsContainer.UpdateLegalPerson(legalPerson);
            }
        }

        // The discount table is refreshed in both the clear and set branches.
        if (InvoiceModel.InvoiceLegalPersonDiscountTable != null)
        {
            await InvoiceModel.InvoiceLegalPersonDiscountTable.Refresh();
        }

        await ValidateCurrentLegalPerson();
    }

    /// <summary>
    /// Any early exit (read-only mode, no customer, or blank name) resets the state and bumps the
    /// version, so a lookup still in flight is discarded when it returns.
    /// </summary>
    private async Task ValidateCurrentLegalPerson()
    {
        var legalPerson = CurrentLegalPerson;
        if (ReadOnly || legalPerson == null || string.IsNullOrWhiteSpace(legalPerson.Name))
        {
            LastValidationKey = null;
            HasBusinessDirectoryMismatch = false;
            BusinessDirectoryLegalPerson = null;
            ValidationVersion++;
            return;
        }

        var validationKey = GetValidationKey(legalPerson);
        // Same data as the last lookup that was started: the earlier result, or the lookup still
        // in progress, stands.
        if (validationKey == LastValidationKey)
        {
            return;
        }

        LastValidationKey = validationKey;
        // The warning is hidden while the new lookup runs, so a result for old data is never shown
        // for new data.
        HasBusinessDirectoryMismatch = false;
        BusinessDirectoryLegalPerson = null;
        var validationVersion = ++ValidationVersion;

        try
        {
            var businessDirectoryLegalPerson = await FindInBusinessDirectory(legalPerson);
            // Stale-result guard. If the user changes or removes the customer during the await,
            // either the version or the key no longer matches and this result is dropped. For
            // example, a lookup started at version 5 is ignored once another call has raised the
            // version to 6.
            if (validationVersion != ValidationVersion || validationKey != GetValidationKey(CurrentLegalPerson))
            {
                return;
            }

            BusinessDirectoryLegalPerson = businessDirectoryLegalPerson;
            // A customer not found in the directory (null) never counts as a mismatch.
            HasBusinessDirectoryMismatch = businessDirectoryLegalPerson != null
                && !MatchesBusinessDirectory(legalPerson, businessDirectoryLegalPerson);
        }
        catch (NoInternetAccessException)
        {
            // Keep the entered legal person usable when the business directory cannot be reached.
        }
        catch (Grpc.Core.RpcException)
        {
            // Keep the entered legal person usable when the business directory cannot be reached.
        }
    }

    /// <summary>
    /// The registration number takes precedence; the VAT number is queried only when there is no
    /// registration number. A failed query returns null, as does a tax query that yields zero or
    /// several records, so an ambiguous VAT number shows no warning.
    /// </summary>
    private async Task<BusinessDirectoryDto> FindInBusinessDirectory(LegalPersonDto legalPerson)
    {
        if (!string.IsNullOrWhiteSpace(legalPerson.RegistrationNumber))
        {
            var registrationResult = await Mediator.Send(new GetBusinessDirectoryRegistrationNumberQuery
            {
                RegistrationNumber = legalPerson.RegistrationNumber
            });

            return registrationResult.Succeeded ? registrationResult.Data : null;
        }

        if (!string.IsNullOrWhiteSpace(legalPerson.VatNumber))
        {
            var taxResult = await Mediator.Send(new GetBusinessDirectoryTaxQuery
            {
                TaxNumbers = [legalPerson.VatNumber]
            });

            return taxResult.Succeeded && taxResult.Data?.Count == 1 ? taxResult.Data[0] : null;
        }

        return null;
    }

    /// <summary>
    /// A match needs all four fields to agree. The postal code may match either the combined
    /// FullPostalCode or the bare PostCode, so "1000 Ljubljana" and "1000" both match a directory
    /// value of "1000 Ljubljana" or "1000" respectively.
    /// </summary>
    private static bool MatchesBusinessDirectory(LegalPersonDto legalPerson, BusinessDirectoryDto directoryLegalPerson)
    {
        var directoryName = directoryLegalPerson.ShortName ?? directoryLegalPerson.FullName;
        var postalCodeMatches = ValuesMatch(legalPerson.FullPostalCode, directoryLegalPerson.PostalCode)
            || ValuesMatch(legalPerson.PostCode, directoryLegalPerson.PostalCode);

        return ValuesMatch(legalPerson.Name, directoryName)
            && ValuesMatch(legalPerson.FullAddress, directoryLegalPerson.Address)
            && postalCodeMatches
            && ValuesMatch(legalPerson.VatNumber, directoryLegalPerson.TaxNumber);
    }

    /// <summary>
    /// Comparison trims and ignores case. Two nulls match, but null and "" do not, because only the
    /// non-null value is trimmed and compared.
    /// </summary>
    private static bool ValuesMatch(string first, string second)
    {
        return string.Equals(first?.Trim(), second?.Trim(), StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// The fields are joined with a control character so adjacent values cannot run together. For
    /// example, Name "A" with Address "BC" and Name "AB" with Address "C" give different keys.
    /// Returns null for a null customer, which differs from any key that has been stored.
    /// </summary>
    private static string GetValidationKey(LegalPersonDto legalPerson)
    {
        if (legalPerson == null)
        {
            return null;
        }

        return string.Join(
            '\u001f',
            legalPerson.Name,
            legalPerson.Address,
            legalPerson.StreetNumber,
            legalPerson.PostCode,
            legalPerson.City,
            legalPerson.VatNumber,
            legalPerson.RegistrationNumber);
    }

    /// <summary>
    /// A VPI response type marks the customer as New. Every other value, including a null customer,
    /// gives Normal.
    /// </summary>
    private static LegalPersonSelectionType GetSelectionType(LegalPersonInfoDto legalPerson)
    {
        return legalPerson?.ResponseType switch
        {
            LegalPersonResponse.VPI => LegalPersonSelectionType.New,
            _ => LegalPersonSelectionType.Normal
        };
    }

    /// <summary>
    /// Falls back to the raw country code when the country object or its name is missing. If both
    /// are missing the result is null, which AddReadOnlyRow skips.
    /// </summary>
    private static string GetCountry(LegalPersonDto legalPerson)
    {
        return legalPerson.Country?.Name ?? legalPerson.CountryCode;
    }
}
