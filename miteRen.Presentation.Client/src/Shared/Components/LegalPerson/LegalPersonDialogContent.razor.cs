namespace miteRen.Presentation.Client.Shared.Components.LegalPerson
{
    using AutoMapper;
    using GeneratedLocalization.miteRen.Infrastructure.Client;
    using miteRen.Common.DTOs;
    using miteRen.Common.Enumerations;
    using miteRen.Common.Helpers;
    using miteRen.Common.Interfaces;
    using miteRen.Common.Localization.Services;
    using miteRen.Common.Models;
    using miteRen.Common.UI.Shared.Components;
    using miteRen.Common.UI.Shared.Components.Card;
    using miteRen.Common.UI.Shared.Components.Controls;
    using miteRen.Core.Application.Client.Features.LegalPersons.Queries;
    using miteRen.Core.Application.Client.Features.RPC.LegalPerson.Queries;
    using miteRen.Core.Application.Client.Services;
    using miteRen.Core.Domain.Client.Exceptions;
    using MediatR;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using Telerik.Blazor.Components;

    /// <summary>
    /// Embedded dialog content used by the Dodaj poslovnog partnera flow.
    /// </summary>
    public class LegalPersonDialogContent : ComponentBase, IComponentDataProvider
    {
        #region Dependency injection

        /// <summary>
        /// Gets or sets the cached code tables used by the Dodaj poslovnog partnera flow.
        /// </summary>
        [Inject]
        private ICodeTableCacheService CodeTableCacheService { get; set; } = default!;

        /// <summary>
        /// Gets or sets the loaded common parameters.
        /// </summary>
        [Inject]
        private ICommonParametersLoader ParametersLoader { get; set; } = default!;

        /// <summary>
        /// Gets or sets the application mediator used for partner queries.
        /// </summary>
        [Inject]
        private IMediator Mediator { get; set; } = default!;

        /// <summary>
        /// Gets or sets the AutoMapper instance used to map partner entries.
        /// </summary>
        [Inject]
        private IMapper Mapper { get; set; } = default!;

        /// <summary>
        /// Gets or sets the enum localizer used for VAT liability values.
        /// </summary>
        [Inject]
        private EnumLocalizer EnumLoc { get; set; } = default!;

        /// <summary>
        /// Gets or sets the client localizer used for the Dodaj poslovnog partnera controls.
        /// </summary>
        [Inject]
        private ClientLocalizer Loc { get; set; } = default!;

        #endregion

        #region Layout

        /// <summary>
        /// Markup of the legend explaining the background colors of the search results.
        /// </summary>
        private const String LegendMarkup =
            "<div class=\"legal-person-legend\"><div class=\"legal-person-legend-entry legal-person-entry-local\" style=\"border-top: 1px solid #E6E6E6;\">Bela = Lokalna baza</div>\r\n" +
            "            <div class=\"legal-person-legend-entry legal-person-entry-public\" style=\"border-top: 1px solid #E6E6E6; border-bottom: 1px solid #E6E6E6\">Siva = Javni register</div></div>\r\n        ";

        /// <summary>
        /// Style sheet of the embedded dialog content.
        /// </summary>
        private const String StyleMarkup = @"<style>
    .legal-person-searchbox {
        margin-bottom: 16px;
        border-radius: 6px;
    }

    .legal-person-legend {

    }

    .legal-person-partner-data {
        max-height: 300px;
        overflow-y: auto;
        border-bottom: 1px solid #E6E6E6;
    }

    .legal-person-partner-data-row {
        min-height: 60px;
        padding: 8px 16px;
        border-bottom: 1px solid #E6E6E6;
        box-sizing: border-box;
        cursor: pointer;
    }

    .legal-person-partner-data-loader {
        min-height: 60px;
        display: flex;
        align-items: center;
        justify-content: center;
        gap: 8px;
        border-bottom: 1px solid #E6E6E6;
    }

    .legal-person-partner-data-row:last-child {
        border-bottom: none;
    }

    .legal-person-partner-data-row:hover,
    .legal-person-partner-data-row:focus {
        background-color: #F2FAFF;
        outline: none;
    }

    .legal-person-partner-data-name {
        font-weight: 600;
        white-space: nowrap;
        overflow: hidden;
        text-overflow: ellipsis;
    }

    .legal-person-partner-data-detail {
        font-size: 16px;
        line-height: 24px;
        color: #023444;
        white-space: nowrap;
        overflow: hidden;
        text-overflow: ellipsis;
    }

    .legal-person-legend-entry {
        height: 28px;
        width: 100%;
        text-align: center;
    }

    .flexible-dialog-no-padding {
        padding: 0px !important;
        max-height: calc(90vh - 56px);
        overflow-y: auto;
    }

    .legal-person-content {
        padding: 16px 16px;
    }

    .legal-person-card-fields {
        padding: 0 16px 16px;
    }

    .legal-person-card-title {
        display: block;
        width: 100%;
        padding-left: 16px;
        text-align: left;
        font-size: 16px;
        font-weight: 500;
        color: #023444;
    }

    .legal-person-entry-local {
        background-color: white;
    }

    .legal-person-entry-public {
        background-color: #F5F5F5;
    }

    .loader-indicator {
        color: #0072BC;
    }

    .btn-full-width {
        width: 100%;
    }
</style>";

        /// <summary>
        /// Renders the search box followed by either the search results or the editable partner form.
        /// </summary>
        /// <param name="builder">The render tree builder.</param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "legal-person-content");
            builder.OpenComponent<SearchBox>(3);
            builder.AddComponentParameter(4, "Placeholder", Loc.GetLegalPersonsSearchPlaceholder());
            builder.AddComponentParameter(5, "Class", "legal-person-searchbox");
            // The search box is always rendered above both views, so typing works from the form
            // too.
            builder.AddComponentParameter(6, "Value", SearchQuery);
            builder.AddComponentParameter(7, "OnValueChanged", EventCallback.Factory.Create<String>(this, OnSearchValueChanged));
            builder.CloseComponent();
            builder.CloseElement();

            if (ShowSearchResults)
            {
                // The legend is plain markup, so its text is not localised through Loc.
                builder.AddMarkupContent(8, LegendMarkup);
                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "class", "legal-person-partner-data");

                // While loading, only the spinner shows, even if earlier results already exist in
                // Partners.
                if (IsLoading)
                {
                    builder.OpenElement(11, "div");
                    builder.AddAttribute(12, "class", "legal-person-partner-data-loader");
                    AddLoader(builder, 13);
                    builder.AddContent(14, Loc.GetLegalPersonsLoading());
                    AddLoader(builder, 15);
                    builder.CloseElement();
                }
                else
                {
                    foreach (var partner in Partners)
                    {
                        builder.OpenElement(16, "div");
                        builder.AddAttribute(17, "class", "legal-person-partner-data-row " + GetPartnerDataClass(partner));
                        builder.AddAttribute(18, "role", "button");
                        builder.AddAttribute(19, "tabindex", "0");
                        // Each row's lambda captures its own partner, so clicking opens that row's
                        // partner.
                        builder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenPartnerAsync(partner)));
                        // Enter and Space open a row as well, matching its button role.
                        builder.AddAttribute(21, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, args => OnPartnerRowKeyDown(args, partner)));

                        builder.OpenElement(22, "div");
                        builder.AddAttribute(23, "class", "legal-person-partner-data-name");
                        builder.AddContent(24, partner.DisplayName);
                        builder.CloseElement();

                        if (!String.IsNullOrEmpty(partner.DisplayAddress))
                        {
                            builder.OpenElement(25, "div");
                            builder.AddAttribute(26, "class", "legal-person-partner-data-detail");
                            builder.AddContent(27, partner.DisplayAddress);
                            builder.CloseElement();
                        }

                        if (!String.IsNullOrEmpty(partner.VatNumber))
                        {
                            builder.OpenElement(28, "div");
                            builder.AddAttribute(29, "class", "legal-person-partner-data-detail");
                            builder.AddContent(30, $"{Loc.GetLegalPersonsVATNumber()}: {partner.VatNumber}");
                            builder.CloseElement();
                        }

                        builder.CloseElement();
                    }
                }

                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(31, "div");
                builder.AddAttribute(32, "class", "legal-person-content");
                builder.OpenComponent<SCardList>(33);
                // The three cards use regions 0 to 2. Each helper opens a region, so the inner
                // sequence numbers may restart at 0 without clashing.
                builder.AddComponentParameter(34, "ChildContent", (RenderFragment)(cards =>
                {
                    AddCard(cards, 0, "_content/miteRen.Common.UI/ico/users.svg", Loc.GetLegalPersonsNewPartner(), BuildPartnerFields);
                    AddCard(cards, 1, "_content/miteRen.Common.UI/ico/role.svg", Loc.GetLegalPersonsBusinessData(), BuildBusinessFields);
                    AddCard(cards, 2, "_content/miteRen.Common.UI/ico/contact-book.svg", Loc.GetLegalPersonsContactInfo(), BuildContactFields);
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.CloseElement();
            // The style block is added after the closing outer div, as a sibling of the content.
            builder.AddMarkupContent(35, StyleMarkup);
        }

        /// <summary>
        /// Renders the name, address, post code, city and country fields.
        /// </summary>
        /// <param name="builder">The render tree builder.</param>
        private void BuildPartnerFields(RenderTreeBuilder builder)
        {
            AddLabelTextBox(builder, 0, Loc.GetLegalPersonsName(), GetConfiguredMaxLength(CommonParameters.LegalPersonNameLength), EditablePartner.Name, value => EditablePartner.Name = value);
            AddLabelTextBox(builder, 1, Loc.GetLegalPersonsAddress(), GetConfiguredMaxLength(CommonParameters.LegalPersonAddressLength), EditablePartner.Address, value => EditablePartner.Address = value);
            // Post code and city use computed limits instead of the configured lengths, because
            // they may share one combined budget.
            AddLabelTextBox(builder, 2, Loc.GetLegalPersonsPostalCode(), PostCodeMaxLength, EditablePartner.PostCode, value => EditablePartner.PostCode = value);
            AddLabelTextBox(builder, 3, Loc.GetLegalPersonsCity(), CityMaxLength, EditablePartner.City, value => EditablePartner.City = value);
            // The dropdown only reports the code. OnCountryChanged resolves the matching Country
            // object as well.
            AddDropdown<CountryDto, String>(builder, 4, CodeTableCacheService.Countries, Loc.GetLegalPersonsCountry(), EditablePartner.CountryCode, value => OnCountryChanged(value), "Code", "Name");
        }

        /// <summary>
        /// Renders the legal person type, VAT liability, VAT number and registration number fields.
        /// </summary>
        /// <param name="builder">The render tree builder.</param>
        private void BuildBusinessFields(RenderTreeBuilder builder)
        {
            AddDropdown<LegalPersonTypeDto, String>(builder, 0, CodeTableCacheService.LegalPersonTypes, Loc.GetLegalPersonsType(), EditablePartner.TypeId, value => OnLegalPersonTypeChanged(value), "Id", "Name");
            // VAT liability uses the localised enum pairs, with Key as the value and Value as the
            // text.
            AddDropdown<KeyValuePair<VATLiability, String>, VATLiability>(builder, 1, VATLiabilityList, Loc.GetLegalPersonsVatLiable(), EditablePartner.VATLiability, value => OnVATLiabilityChanged(value), "Key", "Value");
            AddLabelTextBox(builder, 2, Loc.GetLegalPersonsVATNumber(), GetConfiguredMaxLength(CommonParameters.LegalPersonVATLength), EditablePartner.VatNumber, value => EditablePartner.VatNumber = value);
            AddLabelTextBox(builder, 3, Loc.GetLegalPersonsRegistrationNumber(), GetConfiguredMaxLength(CommonParameters.LegalPersonRegistrationNumberLength), EditablePartner.RegistrationNumber, value => EditablePartner.RegistrationNumber = value);
        }

        /// <summary>
        /// Renders the e-mail, phone number and GSM fields.
        /// </summary>
        /// <param name="builder">The render tree builder.</param>
        private void BuildContactFields(RenderTreeBuilder builder)
        {
            AddLabelTextBox(builder, 0, Loc.GetLegalPersonsEmail(), GetConfiguredMaxLength(CommonParameters.LegalPersonEmailLength), EditablePartner.EMail, value => EditablePartner.EMail = value);
            AddLabelTextBox(builder, 1, Loc.GetLegalPersonsPhoneNumber(), GetConfiguredMaxLength(CommonParameters.LegalPersonPhoneNumberLength), EditablePartner.PhoneNumber, value => EditablePartner.PhoneNumber = value);
            AddLabelTextBox(builder, 2, Loc.GetLegalPersonsGSM(), GetConfiguredMaxLength(CommonParameters.LegalPersonGSMLength), EditablePartner.GSM, value => EditablePartner.GSM = value);
        }

        /// <summary>
        /// Renders a small loader indicator.
        /// </summary>
        /// <param name="builder">The render tree builder.</param>
        /// <param name="sequence">The sequence number of the region.</param>
        private static void AddLoader(RenderTreeBuilder builder, Int32 sequence)
        {
            // A region gives the loader its own sequence scope. This is why both loader calls can
            // use the same inner numbers.
            builder.OpenRegion(sequence);
            builder.OpenComponent<TelerikLoader>(0);
            builder.AddComponentParameter(1, "Class", "loader-indicator");
            builder.AddComponentParameter(2, "Type", LoaderType.Pulsing);
            builder.AddComponentParameter(3, "Size", "sm");
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders a collapsable card with an icon, a title and its fields.
        /// </summary>
        /// <param name="builder">The render tree builder.</param>
        /// <param name="sequence">The sequence number of the region.</param>
        /// <param name="iconPath">The path of the header icon.</param>
        /// <param name="title">The card title.</param>
        /// <param name="fields">The fields rendered inside the card.</param>
        private static void AddCard(RenderTreeBuilder builder, Int32 sequence, String iconPath, String title, RenderFragment fields)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<SCollapsableCard>(0);
            builder.AddComponentParameter(1, "HeaderContent1Width", "32px");
            builder.AddComponentParameter(2, "HeaderContent1", (RenderFragment)(header =>
            {
                // The icon path is inserted into raw markup, so it must be a literal path without
                // quotes.
                header.AddMarkupContent(0, $"<img src=\"{iconPath}\">");
            }));
            builder.AddComponentParameter(3, "HeaderContent2", (RenderFragment)(header =>
            {
                header.OpenElement(0, "span");
                header.AddAttribute(1, "class", "legal-person-card-title");
                header.AddContent(2, title);
                header.CloseElement();
            }));
            builder.AddComponentParameter(4, "CollapsibleContent", (RenderFragment)(content =>
            {
                content.OpenElement(0, "div");
                content.AddAttribute(1, "class", "legal-person-card-fields");
                content.AddContent(2, fields);
                content.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders a labelled text box bound to a partner field.
        /// </summary>
        /// <param name="builder">The render tree builder.</param>
        /// <param name="sequence">The sequence number of the region.</param>
        /// <param name="label">The field label.</param>
        /// <param name="maxLength">The maximum input length.</param>
        /// <param name="value">The current value.</param>
        /// <param name="valueChanged">Stores the changed value.</param>
        private void AddLabelTextBox(RenderTreeBuilder builder, Int32 sequence, String label, Int32 maxLength, String? value, Action<String> valueChanged)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<SLabelTextBox>(0);
            builder.AddComponentParameter(1, "Label", label);
            builder.AddComponentParameter(2, "MaxLength", maxLength);
            builder.AddComponentParameter(3, "Value", value);
            builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<String>(this, valueChanged));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders a labelled dropdown list bound to a partner field.
        /// </summary>
        /// <param name="builder">The render tree builder.</param>
        /// <param name="sequence">The sequence number of the region.</param>
        /// <param name="data">The dropdown items.</param>
        /// <param name="label">The field label.</param>
        /// <param name="value">The current value.</param>
        /// <param name="valueChanged">Handles the changed value.</param>
        /// <param name="valueField">The item member holding the value.</param>
        /// <param name="textField">The item member holding the text.</param>
        private void AddDropdown<TItem, TValue>(RenderTreeBuilder builder, Int32 sequence, List<TItem> data, String label, TValue value, Func<TValue, Task> valueChanged, String valueField, String textField)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<SLabelDialogDropdownList<TItem, TValue>>(0);
            builder.AddComponentParameter(1, "Data", data);
            builder.AddComponentParameter(2, "Label", label);
            builder.AddComponentParameter(3, "Value", value);
            builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<TValue>(this, valueChanged));
            builder.AddComponentParameter(5, "ValueField", valueField);
            builder.AddComponentParameter(6, "TextField", textField);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        #endregion

        #region Supporting methods

        /// <summary>
        /// Prepares the embedded dialog controls before the first render.
        /// </summary>
        protected override void OnInitialized()
        {
            // A null Partner parameter gets an empty partner. Otherwise the form edits the
            // instance the parent passed in.
            EditablePartner = Partner ?? new LegalPersonInfoDto();
            // A null localizer result becomes an empty list so the dropdown always has data.
            VATLiabilityList = EnumLoc.GetLocalizedEnum<VATLiability>()?.ToList() ?? new List<KeyValuePair<VATLiability, string>>();
            // This runs after EditablePartner is set because it reads and fills the type and
            // country on it.
            PreparePartnerForForm();
        }

        /// <summary>
        /// Gets a value indicating whether the embedded control should render search results instead of the editable form.
        /// </summary>
        private bool ShowSearchResults => !String.IsNullOrEmpty(SearchQuery);

        /// <summary>
        /// Gets or sets the monotonically increasing search version used to discard stale in-flight lookups.
        /// </summary>
        private int SearchVersion { get; set; } = 0;

        /// <summary>
        /// Searches for partners when the dialog search changes.
        /// </summary>
        /// <param name="value">The new search value.</param>
        private async Task OnSearchValueChanged(String? value)
        {
            // Each keystroke takes a new version number before any await. Every later check
            // compares against it, so only the newest search may fill the list or clear the
            // loading flag.
            Int32 searchVersion = ++SearchVersion;
            SearchQuery = value ?? String.Empty;
            // A fresh list is assigned rather than cleared. A slower, older search that is still
            // enumerating then adds into a list that is no longer shown.
            Partners = new List<LegalPersonInfoDto>();
            IsLoading = false;

            // Fewer than three characters never queries. Clearing the box also switches the view
            // back to the form, because ShowSearchResults depends only on SearchQuery being
            // non-empty.
            if (String.IsNullOrEmpty(SearchQuery) || SearchQuery.Length < 3)
            {
                return;
            }

            IsLoading = true;

            try
            {
                // A value recognised as a tax number for the configured country is searched by
                // VAT; anything else falls through to the name search.
                if (TaxNumberHelper.IsTaxNumber(SearchQuery, CommonParameters.Country))
                {
                    var query = new GetLegalPersonByVATQuery
                    {
                        VAT = SearchQuery,
                        UseVPI = true
                    };

                    var result = await Mediator.Send(query);

                    if (result?.Succeeded == true && result.Data != null)
                    {
                        // The version is rechecked per item. A newer keystroke stops this loop
                        // partway through instead of appending stale rows.
                        foreach (var partner in result.Data)
                        {
                            if (searchVersion != SearchVersion)
                            {
                                // Returning here still runs the finally block. It leaves IsLoading
                                // untouched because the newer search now owns that flag.
                                return;
                            }

                            Partners.Add(Mapper.Map<LegalPersonInfoDto>(partner));
                        }
                    }
                }
                else if (!Regex.IsMatch(SearchQuery, @"^\(\d+\)\s[^,]+(?:,\s[^,]+(?:\s[^,]+)?)?(?:,\s\d+(?:\s[^,]+)?)?(?:,\s\d+)?$"))
                {
                    var query = new GetLegalPersonByNameQuery
                    {
                        Name = SearchQuery,
                        UseVPI = true
                    };

                    var result = await Mediator.Send(query);

                    if (result?.Succeeded == true && result.Data != null)
                    {
                        foreach (var partner in result.Data)
                        {
                            if (searchVersion != SearchVersion)
                            {
                                return;
                            }

                            Partners.Add(Mapper.Map<LegalPersonInfoDto>(partner));
                        }
                    }
                }
            }
            finally
            {
                // Only the search that is still current may end the loading state. Otherwise an
                // older search finishing late would hide the spinner of the newer one.
                if (searchVersion == SearchVersion)
                {
                    IsLoading = false;
                }
            }
        }

        /// <summary>
        /// Gets the presentation class for a partner row background.
        /// </summary>
        /// <param name="partner">The partner search result.</param>
        private static String GetPartnerDataClass(LegalPersonInfoDto partner)
        {
            // Any response type other than the public directory is drawn with the local
            // background.
            return partner.ResponseType == LegalPersonResponse.VPI
                ? "legal-person-entry-public"
                : "legal-person-entry-local";
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Opens the editable partner form when a search result is activated from the keyboard.
        /// </summary>
        /// <param name="args">The keyboard event args.</param>
        /// <param name="partner">The selected partner.</param>
        private async Task OnPartnerRowKeyDown(KeyboardEventArgs args, LegalPersonInfoDto partner)
        {
            // Space is reported as the key " ".
            if (args.Key == "Enter" || args.Key == " ")
            {
                await OpenPartnerAsync(partner);
            }
        }

        /// <summary>
        /// Opens a selected partner search result in the editable form immediately and then refreshes the selected entity asynchronously.
        /// </summary>
        /// <param name="partner">The selected partner.</param>
        private async Task OpenPartnerAsync(LegalPersonInfoDto partner)
        {
            // Invalidate any in-flight searches so they do not overwrite the selected partner later.
            Int32 openVersion = ++SearchVersion;
            // An empty query switches the render from results to the editable form.
            SearchQuery = String.Empty;
            Partners = new List<LegalPersonInfoDto>();
            IsLoading = false;

            // Prefer the navigation snapshot first so the form always opens immediately.
            EditablePartner = partner;
            PreparePartnerForForm();
            await InvokeAsync(StateHasChanged);

            // Then refresh the partner asynchronously to ensure the latest actual data is shown.
            var actualPartner = await LoadActualPartnerAsync(partner);

            if (openVersion != SearchVersion)
            {
                return;
            }

            EditablePartner = actualPartner;
            PreparePartnerForForm();
        }

        /// <summary>
        /// Loads the actual partner data for the selected row and returns the navigation partner as fallback.
        /// </summary>
        /// <param name="partner">The selected navigation partner.</param>
        private async Task<LegalPersonInfoDto> LoadActualPartnerAsync(LegalPersonInfoDto partner)
        {
            // Only rows from the backend server with an id are reloaded. Rows from the local
            // database or the public register are kept as they were found.
            if (!String.IsNullOrEmpty(partner.Id) &&
                partner.ResponseType == LegalPersonResponse.BackendDB)
            {
                // Without internet access the row is kept as it was found instead of failing the
                // selection. Other exceptions still propagate.
                try
                {
                    var query = new GetBackendLegalPersonQuery
                    {
                        Id = partner.Id
                    };

                    var result = await Mediator.Send(query);

                    if (result != null && result.Succeeded && result.Data != null)
                    {
                        return Mapper.Map<LegalPersonInfoDto>(result.Data);
                    }
                }
                catch (NoInternetAccessException)
                {
                }
            }

            // This fallback also covers a failed or empty backend result.
            return partner;
        }

        /// <summary>
        /// Prepares the loaded partner for the type and country dropdowns and merges the street number into the address.
        /// </summary>
        private void PreparePartnerForForm()
        {
            // An empty type falls back to the configured default so the type dropdown always has a
            // selection.
            if (String.IsNullOrEmpty(EditablePartner.TypeId))
            {
                EditablePartner.TypeId = CommonParameters.LegalPersonDefaultType;
            }

            // The resolved objects are looked up by exact, case-sensitive match. An id or code
            // missing from the cached tables leaves them null.
            EditablePartner.LegalPersonType = CodeTableCacheService.LegalPersonTypes.FirstOrDefault(type => String.Equals(type.Id, EditablePartner.TypeId, StringComparison.Ordinal));
            EditablePartner.Country = CodeTableCacheService.Countries.FirstOrDefault(country => String.Equals(country.Code, EditablePartner.CountryCode, StringComparison.Ordinal));

            // The street number is appended to the address and then cleared, so calling this twice
            // does not append it twice. For example, "Main" and "12" become "Main 12".
            if (!String.IsNullOrWhiteSpace(EditablePartner.StreetNumber))
            {
                // Trim removes the leading space when Address was empty.
                EditablePartner.Address = $"{EditablePartner.Address} {EditablePartner.StreetNumber}".Trim();
                EditablePartner.StreetNumber = String.Empty;
            }
        }

        /// <summary>
        /// Updates the selected country and its resolved dropdown object.
        /// </summary>
        /// <param name="countryCode">The selected country code.</param>
        private Task OnCountryChanged(String countryCode)
        {
            EditablePartner.CountryCode = countryCode;
            EditablePartner.Country = CodeTableCacheService.Countries.FirstOrDefault(country => String.Equals(country.Code, EditablePartner.CountryCode, StringComparison.Ordinal));
            return InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Updates the selected legal person type and its resolved dropdown object.
        /// </summary>
        /// <param name="typeId">The selected legal person type id.</param>
        private Task OnLegalPersonTypeChanged(String typeId)
        {
            EditablePartner.TypeId = typeId;
            EditablePartner.LegalPersonType = CodeTableCacheService.LegalPersonTypes.FirstOrDefault(type => String.Equals(type.Id, EditablePartner.TypeId, StringComparison.Ordinal));
            return InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Updates the selected VAT liability.
        /// </summary>
        /// <param name="vatLiability">The selected VAT liability.</param>
        private Task OnVATLiabilityChanged(VATLiability? vatLiability)
        {
            // A null selection resets to the enum default, because the partner field is not
            // nullable.
            EditablePartner.VATLiability = vatLiability ?? default;
            return InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Gets a value indicating whether location fields use the historical combined post-code + city layout.
        /// </summary>
        private Boolean UsesCombinedPostalCityField => CommonParameters.LegalPersonCityLength == 0;

        /// <summary>
        /// Gets the max length for the post-code input, including limits imposed by the configurable combined city layout.
        /// </summary>
        private Int32 PostCodeMaxLength => UsesCombinedPostalCityField
            ? GetAvailableCombinedPostalCityLength(EditablePartner.City)
            : GetConfiguredMaxLength(CommonParameters.LegalPersonPostCodeLength);

        /// <summary>
        /// Gets the max length for the city input, including limits imposed by the configurable combined city layout.
        /// </summary>
        private Int32 CityMaxLength => UsesCombinedPostalCityField
            ? GetAvailableCombinedPostalCityLength(EditablePartner.PostCode)
            : GetConfiguredMaxLength(CommonParameters.LegalPersonCityLength);

        /// <summary>
        /// Converts a configured field length to a TextBox max length where zero means no backend validation limit.
        /// </summary>
        /// <param name="configuredLength">The configured maximum field length.</param>
        private static Int32 GetConfiguredMaxLength(Int32 configuredLength)
        {
            // A length of zero or less means no limit, and Int32.MaxValue is passed to the text
            // box.
            return configuredLength > 0
                ? configuredLength
                : Int32.MaxValue;
        }

        /// <summary>
        /// Calculates the available max length for one half of the configurable combined post-code/city field.
        /// </summary>
        /// <param name="otherValue">The value currently present in the sibling half.</param>
        private Int32 GetAvailableCombinedPostalCityLength(String? otherValue)
        {
            // In the combined layout the post-code length holds the total for both halves.
            Int32 totalLength = CommonParameters.LegalPersonPostCodeLength;

            if (totalLength <= 0)
            {
                return Int32.MaxValue;
            }

            // One character is reserved for the separator, but only when the other half is
            // non-empty. For example, with a total of 40 and a city of 9 characters the post code
            // may take 40 - 9 - 1 = 30.
            Int32 separatorLength = String.IsNullOrEmpty(otherValue) ? 0 : 1;
            // This is clamped at zero when the other half already fills or exceeds the total.
            return Math.Max(totalLength - (otherValue?.Length ?? 0) - separatorLength, 0);
        }

        /// <summary>
        /// Returns the current editable partner to the parent dialog for the next save step.
        /// </summary>
        public async Task<Object?> GetComponentData()
        {
            // The live instance is returned, not a copy, so the parent sees every edit made in the
            // form.
            return await Task.FromResult(EditablePartner);
        }

        #endregion

        #region Fields and Properties

        /// <summary>
        /// Gets a value indicating whether an embedded search is in progress.
        /// </summary>
        private Boolean IsLoading { get; set; }

        /// <summary>
        /// Gets the loaded common parameters.
        /// </summary>
        private CommonParamModel CommonParameters => ParametersLoader.CommonParameters ??
            throw new InvalidOperationException("CommonParameters must be loaded before using LegalPersonDialogContent.");

        /// <summary>
        /// Gets or sets the current search query for the dialog search box.
        /// </summary>
        private String SearchQuery { get; set; } = String.Empty;

        /// <summary>
        /// Gets or sets the initial prefilled partner supplied by the parent dialog.
        /// </summary>
        [Parameter]
        public LegalPersonInfoDto? Partner { get; set; } = new LegalPersonInfoDto();

        /// <summary>
        /// Gets or sets the current partner opened in the editable control form.
        /// </summary>
        private LegalPersonInfoDto EditablePartner { get; set; } = new LegalPersonInfoDto();

        /// <summary>
        /// Gets or sets the localized VAT liability values.
        /// </summary>
        private List<KeyValuePair<VATLiability, String>> VATLiabilityList { get; set; } = new List<KeyValuePair<VATLiability, String>>();

        /// <summary>
        /// Gets or sets the embedded search results.
        /// </summary>
        public List<LegalPersonInfoDto> Partners { get; set; } = new List<LegalPersonInfoDto>();

        #endregion
    }
}
