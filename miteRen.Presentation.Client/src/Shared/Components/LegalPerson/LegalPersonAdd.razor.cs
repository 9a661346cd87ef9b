/*
 * Builds, by hand, the Blazor form for creating or editing one legal-person record held in
 * Partner, laid out in two columns, with every field writing straight back into that object.
 * OnInitializedAsync prepares the record first: it reloads it from the backend or applies the
 * default type, may merge the street number into the address, may run a postal lookup, and then
 * takes a snapshot for later change detection. Typing a postal code or picking one from the dialog
 * fills city and country automatically, and a group of tracking properties lets later postal or
 * country changes undo only those automatic values. A host calls IsValid to set the per-field
 * flags that the render reads, and GetComponentData to get back an (edited, Partner) tuple. All
 * limits and layout switches come from CommonParameters, so it must be loaded before the component
 * is used.
 */
using AutoMapper;
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.DTOs;
using miteRen.Common.Enumerations;
using miteRen.Common.Extensions;
using miteRen.Common.Helpers;
using miteRen.Common.Interfaces;
using miteRen.Common.Localization.Services;
using miteRen.Common.Models;
using miteRen.Common.UI.Helpers;
using miteRen.Common.UI.Shared.Components.Controls;
using miteRen.Common.UI.Shared.Layout.LeftRightLayout;
using miteRen.Common.Utils;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using miteRen.Core.Application.Client.Features.RPC.LegalPerson.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Core.Domain.Client.Exceptions;
using miteRen.Logger.Interfaces;
using miteRen.Presentation.Client.Services.Dialog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Telerik.Blazor.Components;

namespace miteRen.Presentation.Client.Shared.Components.LegalPerson
{
    public class LegalPersonAdd : ComponentBase, IComponentDataProvider, IComponentDataValidator
    {
        [Inject] private IPosDialogService PosDialogService { get; set; } = null!;
        [Inject] private ICodeTableCacheService CodeTableCacheService { get; set; } = null!;
        [Inject] private ILogger Logger { get; set; } = null!;
        /// <summary>
        /// Source of CommonParameters; the component only reads from it and never loads it itself.
        /// </summary>
        [Inject] private ICommonParametersLoader ParameterLoader
        {
            get;
            set;
        } = null!;
        /// <summary>
        /// Every length limit, layout switch and default below reads through here, so rendering,
        /// validation or initialization before the loader has run throws InvalidOperationException
        /// instead of using empty limits.
        /// </summary>
        private miteRen.Common.Models.CommonParamModel CommonParameters =>
            ParameterLoader.CommonParameters
            ?? throw new InvalidOperationException("CommonParameters must be loaded before using LegalPersonAdd.");

        [Inject] private EnumLocalizer enumLoc { get; set; } = null!;
        [Inject] private CommonLocalizer commonLoc { get; set; } = null!;
        [Inject] private ClientLocalizer loc { get; set; } = null!;
        [Inject] private IMapper Mapper { get; set; } = null!;
        [Inject] private IMediator Mediator { get; set; } = null!;
        /// <summary>
        /// The record being edited; every input's ValueChanged writes straight into it.
        /// OnInitializedAsync may replace it with a new object mapped from the backend result, so
        /// the instance the caller passed in is not necessarily the one edited; GetComponentData
        /// returns the current one.
        /// </summary>
        [Parameter] public LegalPersonInfoDto Partner { get; set; } = new LegalPersonInfoDto();
        /// <summary>
        /// Copy of Partner taken at the end of OnInitializedAsync, after all automatic changes, so
        /// GetComponentData's comparison counts only what changed afterwards.
        /// </summary>
        private LegalPersonInfoDto? StartingPartner
        {
            get;
            set;
        }
        /// <summary>
        /// The postal code whose lookup or dialog pick last filled the city and country. Null means
        /// there is nothing automatic left to undo.
        /// </summary>
        private string? LastAutoPostalCode
        {
            get;
            set;
        }
        /// <summary>
        /// City written by that last automatic fill. It is compared with Partner.City to tell
        /// whether the user has since typed over it.
        /// </summary>
        private string? LastAutoCity
        {
            get;
            set;
        }
        /// <summary>
        /// Country code written by that last automatic fill; it plays the same role as
        /// LastAutoCity.
        /// </summary>
        private string? LastAutoCountryCode
        {
            get;
            set;
        }
        /// <summary>
        /// Country the partner had just before the last lookup overwrote it, restored when that
        /// lookup's result is undone. A dialog pick sets it to null, so undoing that pick restores
        /// an empty country.
        /// </summary>
        private string? CountryCodeBeforeLastAutoPostalCode
        {
            get;
            set;
        }
        /// <summary>
        /// Set only in combined mode, when a lookup of four or more characters found nothing or an
        /// automatic city was cleared by switching to a foreign country. It unlocks the city box so
        /// the user can type the city by hand.
        /// </summary>
        private bool HasUnresolvedPostalCode
        {
            get;
            set;
        }
        /// <summary>
        /// The city is read-only only in combined mode with a domestic country and a resolved
        /// postal code. For example, with LegalPersonCityLength 0 and a successful lookup it is
        /// locked; if the lookup finds nothing it becomes editable.
        /// </summary>
        private bool IsCityReadOnly =>
            CommonParameters.LegalPersonCityLength == 0 && !CanEditCityWithoutDedicatedBackendField;
        private bool CanEditCityWithoutDedicatedBackendField =>
            IsForeignCountry || HasUnresolvedPostalCode;
        /// <summary>
        /// A city length of 0 means post code and city share the single LegalPersonPostCodeLength
        /// limit, counted as "postcode city" with one joining space.
        /// </summary>
        private bool UsesCombinedPostalCityField =>
            CommonParameters.LegalPersonCityLength == 0;
        /// <summary>
        /// In combined mode the post code's limit shrinks as the city grows: with a limit of 30 and
        /// city "Paris", 30 - (5 + 1) leaves 24. It is recomputed on every render.
        /// </summary>
        private int PostCodeMaxLength =>
            UsesCombinedPostalCityField
                ? GetAvailableCombinedPostalCityLength(Partner.City)
                : GetConfiguredMaxLength(CommonParameters.LegalPersonPostCodeLength);
        /// <summary>
        /// Mirror of PostCodeMaxLength: in combined mode the city gets whatever the current post
        /// code plus its space leaves free.
        /// </summary>
        private int CityMaxLength =>
            UsesCombinedPostalCityField
                ? GetAvailableCombinedPostalCityLength(Partner.PostCode)
                : GetConfiguredMaxLength(CommonParameters.LegalPersonCityLength);
        /// <summary>
        /// An empty country code counts as domestic. The partner's country is first found in the
        /// cache by Code, which here is case-sensitive, and its Abbreviation is compared with the
        /// local code. Failing that, the local country is found by code or abbreviation and the
        /// codes are compared. As a last resort the raw codes are compared. All comparisons after
        /// the first lookup ignore case.
        /// </summary>
        private bool IsForeignCountry
        {
            get
            {
                if (string.IsNullOrEmpty(Partner.CountryCode))
                {
                    return false;
                }

                var localCountryCode = CommonParameters.Country.GetCode();
                var partnerCountry = CodeTableCacheService.Countries
                    .FirstOrDefault(f => f.Code.Equals(Partner.CountryCode));

                if (partnerCountry is not null)
                {
                    return !partnerCountry.Abbreviation.Equals(localCountryCode, StringComparison.OrdinalIgnoreCase);
                }

                var localCountry = CodeTableCacheService.Countries
                    .FirstOrDefault(f => f.Code.Equals(localCountryCode, StringComparison.OrdinalIgnoreCase)
                        || f.Abbreviation.Equals(localCountryCode, StringComparison.OrdinalIgnoreCase));
                if (localCountry is not null)
                {
                    return !Partner.CountryCode.Equals(localCountry.Code, StringComparison.OrdinalIgnoreCase);
                }

                return !Partner.CountryCode.Equals(localCountryCode, StringComparison.OrdinalIgnoreCase);
            }
        }
        /// <summary>
        /// Localized names per VAT liability value, filled once in OnInitializedAsync.
        /// </summary>
        private Dictionary<VATLiability, string> VATLiabilities
        {
            get;
            set;
        } = [];
        /// <summary>
        /// The same pairs as a list, because the dropdowns bind Key as the value and Value as the
        /// shown text.
        /// </summary>
        private List<KeyValuePair<VATLiability, string>> VATLiabilityList = [];

        /// <summary>
        /// Focusable text boxes in keyboard order, filled by reference captures during render. A
        /// slot stays null when its field is not rendered, for example slot 2 when there is no
        /// street-number field, and OnKeyDown skips null slots. Which slots the right column fills
        /// depends on the GSM layout chosen.
        /// </summary>
        ComponentBase?[] Components = new ComponentBase[11] { null, null, null, null, null, null, null, null, null, null, null };

        /// <summary>
        /// All flags start true, so the first render shows no red fields and no messages. IsValid
        /// recalculates them and the next render reads them.
        /// </summary>
        bool IsOk { get; set; } = true;
        bool IsNameOk { get; set; } = true;
        bool IsAddressOk { get; set; } = true;
        bool IsPostCodeOk { get; set; } = true;
        bool IsCityOk { get; set; } = true;
        bool IsPhoneNumberOk { get; set; } = true;
        bool IsEmailOk { get; set; } = true;
        bool IsTaxNumberOk { get; set; } = true;
        bool IsVATLiabilityOk { get; set; } = true;
        bool IsRegistrationNumberOk { get; set; } = true;
        /// <summary>
        /// Last field focused by click, keyboard or first render. It is null until then, so
        /// Array.IndexOf returns -1 and navigation starts from slot 0.
        /// </summary>
        ComponentBase? FocusedField;

        /// <summary>
        /// The render tree is written by hand, and the sequence numbers are fixed per source
        /// position so Blazor's diff can match frames across renders. When adding a field, give it
        /// new unique numbers instead of renumbering. Both branches of a conditional need distinct
        /// numbers, as the two right-column layouts have.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // One callback shared by every field, so clicking any field records it as FocusedField
            // for keyboard navigation.
            var fieldClick = EventCallback.Factory.Create<(MouseEventArgs, ComponentBase)>(this, OnFieldClick);

            builder.OpenElement(0, "div");
            // Placed on the wrapper div, so key presses bubbling up from any child field reach
            // OnKeyDown.
            builder.AddAttribute(1, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnKeyDown));
            builder.OpenComponent<DialogLeftRightLayout>(2);
            builder.AddAttribute(3, "LeftContent", (RenderFragment)(left =>
            {
                left.OpenElement(4, "div");
                left.AddAttribute(5, "class", "layout-container");

                left.OpenComponent<SLabelTextBox>(6);
                left.AddComponentParameter(7, "Label", loc.GetLegalPersonsName());
                left.AddComponentParameter(8, "For", (Expression<Func<string>>)(() => Partner.Name));
                left.AddComponentParameter(9, "FieldClick", fieldClick);
                left.AddComponentParameter(10, "FieldClass", IsNameOk ? "" : "invalid-field");
                left.AddComponentParameter(11, "Value", Partner.Name);
                left.AddComponentParameter(12, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Partner.Name = value; }));
                left.AddComponentReferenceCapture(13, value => Components[0] = (SLabelTextBox)value);
                left.CloseComponent();

                left.OpenComponent<SLabelTextBox>(14);
                left.AddComponentParameter(15, "Label", loc.GetLegalPersonsAddress());
                left.AddComponentParameter(16, "FieldClick", fieldClick);
                left.AddComponentParameter(17, "FieldClass", IsAddressOk ? "" : "invalid-field");
                left.AddComponentParameter(18, "Value", Partner.Address);
                left.AddComponentParameter(19, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Partner.Address = value; }));
                left.AddComponentReferenceCapture(20, value => Components[1] = (SLabelTextBox)value);
                left.CloseComponent();

                // The street-number box exists only when it has a configured length; otherwise
                // OnInitializedAsync has already merged the street number into the address.
                if (CommonParameters.LegalPersonStreetNumberLength > 0)
                {
                    left.OpenComponent<SLabelTextBox>(21);
                    left.AddComponentParameter(22, "Label", loc.GetLegalPersonsStreetNumber());
                    left.AddComponentParameter(23, "FieldClick", fieldClick);
                    left.AddComponentParameter(24, "Value", Partner.StreetNumber);
                    left.AddComponentParameter(25, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Partner.StreetNumber = value; }));
                    left.AddComponentReferenceCapture(26, value => Components[2] = (SLabelTextBox)value);
                    left.CloseComponent();
                }

                left.OpenComponent<SLabelTextBox>(27);
                left.AddComponentParameter(28, "Label", loc.GetLegalPersonsPostalCode());
                left.AddComponentParameter(29, "Value", Partner.PostCode);
                left.AddComponentParameter(30, "FieldClick", fieldClick);
                // The post code does not assign directly. OnPostalCodeChanged stores the value and
                // may look up city and country, and the search button opens the code-table dialog
                // through OnPostalCodeSearch.
                left.AddComponentParameter(31, "ValueChanged", EventCallback.Factory.Create<string>(this, OnPostalCodeChanged));
                left.AddComponentParameter(32, "OnSearchClicked", EventCallback.Factory.Create(this, OnPostalCodeSearch));
                left.AddComponentParameter(33, "MaxLength", PostCodeMaxLength);
                left.AddComponentParameter(34, "FieldClass", IsPostCodeOk ? "" : "invalid-field");
                left.AddComponentReferenceCapture(35, value => Components[3] = (SLabelTextBox)value);
                left.CloseComponent();

                left.OpenComponent<SLabelTextBox>(36);
                left.AddComponentParameter(37, "Label", loc.GetLegalPersonsCity());
                left.AddComponentParameter(38, "FieldClick", fieldClick);
                // Recomputed on each render, so a failed lookup or a change to a foreign country
                // unlocks the box on the next render.
                left.AddComponentParameter(39, "ReadOnly", IsCityReadOnly);
                left.AddComponentParameter(40, "MaxLength", CityMaxLength);
                left.AddComponentParameter(41, "FieldClass", IsCityOk ? "" : "invalid-field");
                left.AddComponentParameter(42, "Value", Partner.City);
                left.AddComponentParameter(43, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Partner.City = value; }));
                left.AddComponentReferenceCapture(44, value => Components[4] = (SLabelTextBox)value);
                left.CloseComponent();

                // Binds the country's Code. A change goes through OnCountryChanged, which may
                // clear an automatic city and loads the full CountryDto into Partner.Country.
                left.OpenComponent<SLabelDropdownList<CountryDto, string>>(45);
                left.AddComponentParameter(46, "Data", CodeTableCacheService.Countries);
                left.AddComponentParameter(47, "Label", loc.GetLegalPersonsCountry());
                left.AddComponentParameter(48, "Value", Partner.CountryCode);
                left.AddComponentParameter(49, "FieldClick", fieldClick);
                left.AddComponentParameter(50, "ValueChanged", EventCallback.Factory.Create<string>(this, OnCountryChanged));
                left.AddComponentParameter(51, "ValueField", "Code");
                left.AddComponentParameter(52, "TextField", "Name");
                left.CloseComponent();

                // Binds the type's Id. OnTypeChanged sets TypeId and then loads the matching
                // LegalPersonTypeDto.
                left.OpenComponent<SLabelDropdownList<LegalPersonTypeDto, string>>(53);
                left.AddComponentParameter(54, "Data", CodeTableCacheService.LegalPersonTypes);
                left.AddComponentParameter(55, "Label", loc.GetLegalPersonsType());
                left.AddComponentParameter(56, "Value", Partner.TypeId);
                left.AddComponentParameter(57, "FieldClick", fieldClick);
                left.AddComponentParameter(58, "ValueChanged", EventCallback.Factory.Create<string>(this, OnTypeChanged));
                left.AddComponentParameter(59, "ValueField", "Id");
                left.AddComponentParameter(60, "TextField", "Name");
                left.CloseComponent();

                left.CloseElement();
            }));
            builder.AddAttribute(61, "RightContent", (RenderFragment)(right =>
            {
                right.OpenElement(62, "div");
                right.AddAttribute(63, "class", "layout-container");

                right.OpenComponent<SLabelTextBox>(64);
                right.AddComponentParameter(65, "Label", loc.GetLegalPersonsPhoneNumber());
                right.AddComponentParameter(66, "FieldClick", fieldClick);
                right.AddComponentParameter(67, "FieldClass", IsPhoneNumberOk ? "" : "invalid-field");
                right.AddComponentParameter(68, "Value", Partner.PhoneNumber);
                right.AddComponentParameter(69, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Partner.PhoneNumber = value; }));
                right.AddComponentReferenceCapture(70, value => Components[5] = (SLabelTextBox)value);
                right.CloseComponent();

                // A configured GSM length selects between two right-column layouts. With GSM,
                // e-mail and registration number get invalid-field marking and slots 5 to 9 are
                // used. Without it, the VAT number shows IsTaxNumberOk marking and slots 5 to 8
                // are used.
                if (CommonParameters.LegalPersonGSMLength > 0)
                {
                    right.OpenComponent<SLabelTextBox>(71);
                    right.AddComponentParameter(72, "Label", loc.GetLegalPersonsGSM());
                    right.AddComponentParameter(73, "FieldClick", fieldClick);
                    right.AddComponentParameter(74, "Value", Partner.GSM);
                    right.AddComponentParameter(75, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Partner.GSM = value; }));
                    right.AddComponentReferenceCapture(76, value => Components[6] = (SLabelTextBox)value);
                    right.CloseComponent();

                    right.OpenComponent<SLabelTextBox>(77);
                    right.AddComponentParameter(78, "Label", loc.GetLegalPersonsEmail());
                    right.AddComponentParameter(79, "FieldClick", fieldClick);
                    right.AddComponentParameter(80, "FieldClass", IsEmailOk ? "" : "invalid-field");
                    right.AddComponentParameter(81, "Value", Partner.EMail);
                    right.AddComponentParameter(82, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Partner.EMail = value; }));
                    right.AddComponentReferenceCapture(83, value => Components[7] = (SLabelTextBox)value);
                    right.CloseComponent();

                    right.OpenComponent<SLabelTextBox>(84);
                    right.AddComponentParameter(85, "Label", loc.GetLegalPersonsVATNumber());
                    right.AddComponentParameter(86, "FieldClick", fieldClick);
                    right.AddComponentParameter(87, "Value", Partner.VatNumber);
                    right.AddComponentParameter(88, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Partner.VatNumber = value; }));
                    right.AddComponentReferenceCapture(89, value => Components[8] = (SLabelTextBox)value);
                    right.CloseComponent();

                    right.OpenComponent<SLabelTextBox>(90);
                    right.AddComponentParameter(91, "Label", loc.GetLegalPersonsRegistrationNumber());
                    right.AddComponentParameter(92, "FieldClick", fieldClick);
                    right.AddComponentParameter(93, "FieldClass", IsRegistrationNumberOk ? "" : "invalid-field");
                    right.AddComponentParameter(94, "Value", Partner.RegistrationNumber);
                    right.AddComponentParameter(95, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Partner.RegistrationNumber = value; }));
                    right.AddComponentReferenceCapture(96, value => Components[9] = (SLabelTextBox)value);
                    right.CloseComponent();

                    // The VAT liability dropdown has no reference capture, so it is not in
                    // Components and Enter/Tab navigation passes over it.
                    right.OpenComponent<SLabelDropdownList<KeyValuePair<VATLiability, string>, VATLiability>>(97);
                    right.AddComponentParameter(98, "Data", VATLiabilityList);
                    right.AddComponentParameter(99, "FieldClass", IsVATLiabilityOk ? "" : "invalid-field");
                    right.AddComponentParameter(100, "Label", loc.GetLegalPersonsVatLiable());
                    right.AddComponentParameter(101, "FieldClick", fieldClick);
                    right.AddComponentParameter(102, "ValueField", "Key");
                    right.AddComponentParameter(103, "TextField", "Value");
                    right.AddComponentParameter(104, "Value", Partner.VATLiability);
                    right.AddComponentParameter(105, "ValueChanged", EventCallback.Factory.Create<VATLiability>(this, value => { Partner.VATLiability = value; }));
                    right.CloseComponent();
                }
                else
                {
                    right.OpenComponent<SLabelTextBox>(106);
                    right.AddComponentParameter(107, "Label", loc.GetLegalPersonsEmail());
                    right.AddComponentParameter(108, "FieldClick", fieldClick);
                    right.AddComponentParameter(109, "Value", Partner.EMail);
                    right.AddComponentParameter(110, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Partner.EMail = value; }));
                    right.AddComponentReferenceCapture(111, value => Components[6] = (SLabelTextBox)value);
                    right.CloseComponent();

                    right.OpenComponent<SLabelTextBox>(112);
                    right.AddComponentParameter(113, "Label", loc.GetLegalPersonsVATNumber());
                    right.AddComponentParameter(114, "FieldClick", fieldClick);
                    right.AddComponentParameter(115, "FieldClass", IsTaxNumberOk ? "" : "invalid-field");
                    right.AddComponentParameter(116, "Value", Partner.VatNumber);
                    right.AddComponentParameter(117, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Partner.VatNumber = value; }));
                    right.AddComponentReferenceCapture(118, value => Components[7] = (SLabelTextBox)value);
                    right.CloseComponent();

                    right.OpenComponent<SLabelTextBox>(119);
                    right.AddComponentParameter(120, "Label", loc.GetLegalPersonsRegistrationNumber());
                    right.AddComponentParameter(121, "FieldClick", fieldClick);
                    right.AddComponentParameter(122, "Value", Partner.RegistrationNumber);
                    right.AddComponentParameter(123, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { Partner.RegistrationNumber = value; }));
                    right.AddComponentReferenceCapture(124, value => Components[8] = (SLabelTextBox)value);
                    right.CloseComponent();

                    right.OpenComponent<SLabelDropdownList<KeyValuePair<VATLiability, string>, VATLiability>>(125);
                    right.AddComponentParameter(126, "Data", VATLiabilityList);
                    right.AddComponentParameter(127, "Label", loc.GetLegalPersonsVatLiable());
                    right.AddComponentParameter(128, "FieldClick", fieldClick);
                    right.AddComponentParameter(129, "ValueField", "Key");
                    right.AddComponentParameter(130, "TextField", "Value");
                    right.AddComponentParameter(131, "Value", Partner.VATLiability);
                    right.AddComponentParameter(132, "ValueChanged", EventCallback.Factory.Create<VATLiability>(this, value => { Partner.VATLiability = value; }));
                    right.CloseComponent();
                }

                right.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            // Messages appear only after IsValid has set IsOk to false. Most checks are recomputed
            // here from Partner's current values, while the postal/city and tax messages read the
            // flags IsValid set.
            if (!IsOk)
            {
                // Partner.Name is trimmed without a null check, here and in IsValid, so Name must
                // hold a string.
                if (string.IsNullOrEmpty(Partner.Name.Trim()))
                {
                    builder.OpenElement(133, "span");
                    builder.AddAttribute(134, "class", "Error");
                    builder.AddContent(135, loc.GetLegalPersonsNameError());
                    builder.CloseElement();
                    builder.AddMarkupContent(136, "<br>");
                }

                if (Partner.Name.Length > CommonParameters.LegalPersonNameLength)
                {
                    builder.OpenElement(137, "span");
                    builder.AddAttribute(138, "class", "Error");
                    builder.AddContent(139, loc.GetLegalPersonsNameLengthError());
                    builder.CloseElement();
                    builder.AddMarkupContent(140, "<br>");
                }

                // A VAT number is required for every liability other than No and NoData, matching
                // IsVATLiabilityOk.
                if (Partner.VATLiability != VATLiability.No && Partner.VATLiability != VATLiability.NoData
                    && string.IsNullOrEmpty(Partner.VatNumber))
                {
                    builder.OpenElement(141, "span");
                    builder.AddAttribute(142, "class", "Error");
                    builder.AddContent(143, loc.GetLegalPersonsVATNumberError());
                    builder.CloseElement();
                    builder.AddMarkupContent(144, "<br>");
                }

                // The registration-number limit is a fixed 10 characters, not a configured
                // parameter, matching IsRegistrationNumberOk.
                if (!string.IsNullOrEmpty(Partner.RegistrationNumber) && Partner.RegistrationNumber.Length > 10)
                {
                    builder.OpenElement(145, "span");
                    builder.AddAttribute(146, "class", "Error");
                    builder.AddContent(147, loc.GetLegalPersonsRegistrationNumberError());
                    builder.CloseElement();
                    builder.AddMarkupContent(148, "<br>");
                }

                // With a separate street-number field, address and street number must be both
                // filled or both empty; either one alone shows the address message.
                if (CommonParameters.LegalPersonStreetNumberLength != 0)
                {
                    if ((!string.IsNullOrEmpty(Partner.Address) && string.IsNullOrEmpty(Partner.StreetNumber))
                        || (string.IsNullOrEmpty(Partner.Address) && !string.IsNullOrEmpty(Partner.StreetNumber)))
                    {
                        builder.OpenElement(149, "span");
                        builder.AddAttribute(150, "class", "Error");
                        builder.AddContent(151, loc.GetLegalPersonsAddressError());
                        builder.CloseElement();
                        builder.AddMarkupContent(152, "<br>");
                    }
                }

                if (Partner.Address.Length > CommonParameters.LegalPersonAddressLength)
                {
                    builder.OpenElement(153, "span");
                    builder.AddAttribute(154, "class", "Error");
                    builder.AddContent(155, loc.GetLegalPersonsAddressLengthError());
                    builder.CloseElement();
                    builder.AddMarkupContent(156, "<br>");
                }

                // One shared message, because in combined mode post code and city fail together
                // against a single limit.
                if (!IsPostCodeOk || !IsCityOk)
                {
                    builder.OpenElement(157, "span");
                    builder.AddAttribute(158, "class", "Error");
                    builder.AddContent(159, loc.GetLegalPersonsCityLengthError());
                    builder.CloseElement();
                    builder.AddMarkupContent(160, "<br>");
                }

                if (Partner.PhoneNumber.Length > CommonParameters.LegalPersonPhoneNumberLength)
                {
                    builder.OpenElement(161, "span");
                    builder.AddAttribute(162, "class", "Error");
                    builder.AddContent(163, loc.GetLegalPersonsPhoneLengthError());
                    builder.CloseElement();
                    builder.AddMarkupContent(164, "<br>");
                }

                if (Partner.EMail.Length > CommonParameters.LegalPersonEmailLength)
                {
                    builder.OpenElement(165, "span");
                    builder.AddAttribute(166, "class", "Error");
                    builder.AddContent(167, loc.GetLegalPersonsEmailLengthError());
                    builder.CloseElement();
                    builder.AddMarkupContent(168, "<br>");
                }

                if (!IsTaxNumberOk)
                {
                    builder.OpenElement(169, "span");
                    builder.AddAttribute(170, "class", "Error");
                    builder.AddContent(171, loc.GetLegalPersonsVATNumberError());
                    builder.CloseElement();
                    builder.AddMarkupContent(172, "<br>");
                }
            }

            // The style for the Error class is emitted on every render, after the form.
            builder.AddMarkupContent(173, "<style>\n    .Error {\n        color: red;\n        font-weight: 500;\n        padding-left: 5px;\n    }\n</style>");
        }

        /// <summary>
        /// Runs once per component instance, before the first render. It builds the VAT list,
        /// reloads or defaults the record, merges the street number when there is no separate
        /// field, looks up the postal code for NotFound records, and only then snapshots Partner.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            // A null result from the localizer leaves both VAT collections empty, so the dropdown
            // simply has no items.
            VATLiabilities = enumLoc.GetLocalizedEnum<VATLiability>() ?? [];
            foreach ((VATLiability key, string value) in VATLiabilities)
            {
                VATLiabilityList.Add(new KeyValuePair<VATLiability, string>(key, value));
            }

            if (Partner is not null)
            {
                // Only records that came from the backend database and carry an Id are reloaded.
                // Every other record, including one with an Id but another response type, takes
                // the default type below.
                if (!string.IsNullOrEmpty(Partner.Id) && Partner.ResponseType == Common.Enumerations.LegalPersonResponse.BackendDB)
                {
                    try
                    {
                        GetBackendLegalPersonQuery req = new GetBackendLegalPersonQuery() { Id = Partner.Id };
                        Result<LegalPersonSearchDto> result = await Mediator.Send(req);
                        // Partner is replaced only when the query succeeded and returned data
                        // whose ToString is non-empty; otherwise the passed-in values stay.
                        if (result is not null && result.Succeeded && result.Data is not null)
                        {
                            if (!string.IsNullOrEmpty(result.Data.ToString()))
                            {
                                Partner = Mapper.Map<LegalPersonInfoDto>(result.Data);
                            }
                        }
                    }
                    catch (NoInternetAccessException _)
                    {
                    }
                }
                else
                {
                    // The configured default type id is applied, and its cached type object is
                    // attached so Partner.LegalPersonType matches TypeId.
                    Partner.TypeId = CommonParameters.LegalPersonDefaultType;
                    Partner.LegalPersonType = CodeTableCacheService.LegalPersonTypes.FirstOrDefault(f => f.Id.Equals(Partner.TypeId));
                }
            }

            // Without a street-number field, the number is appended to the address: "Main St" plus
            // "5" gives "Main St 5". With an empty number the trailing space is trimmed away,
            // leaving "Main St".
            if (CommonParameters.LegalPersonStreetNumberLength == 0)
            {
                Partner?.Address = Partner?.Address + " " + Partner?.StreetNumber;
                Partner?.Address = Partner.Address.Trim();
                Partner?.StreetNumber = string.Empty;
            }

            // For NotFound responses only the text before the first space of PostCode is looked
            // up, so "10000 Paris" looks up "10000" and the lookup fills city and country.
            if (Partner?.ResponseType == Common.Enumerations.LegalPersonResponse.NotFound)
            {
                var postalCode = Partner.PostCode.Split(' ').FirstOrDefault();
                if (!string.IsNullOrEmpty(postalCode))
                {
                    await OnPostalCodeChanged(postalCode);
                }
            }

            // Taken after all automatic changes above, so StartingPartner reflects the form as
            // first shown. CopyPropertiesFrom copies Partner's properties into the fresh object.
            if (Partner is not null)
            {
                StartingPartner = new();
                miteRen.Common.Extensions.Extensions.CopyPropertiesFrom(StartingPartner, Partner);
            }
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            // Skipped on mobile. Otherwise slot 0, the name box, has been captured during the
            // first render; it is focused after a 100 ms wait.
            if (firstRender && !MobileHelper.IsMobile)
            {
                ComponentBase? component = Components.FirstOrDefault()!;
                if (component is not null)
                {
                    await Task.Delay(100);
                    await FocusSelectedField(component);
                }
            }
        }

        /// <summary>
        /// Every keystroke in the post code lands here. Fewer than four characters undo any
        /// automatic city and country and clear the unresolved state. Four or more trigger a
        /// lookup, filtered by the current country when SearchPostalCodesByCountry is set.
        /// </summary>
        async Task OnPostalCodeChanged(string value)
        {
            Partner.PostCode = value;
            if (value.Length < 4)
            {
                ClearCurrentAutoPostalCodeResult();
                HasUnresolvedPostalCode = false;
                return;
            }

            if (value.Length >= 4)
            {
                GetPostalNumberQuery req = new GetPostalNumberQuery() { PostalNumber = value };

                if (CommonParameters.SearchPostalCodesByCountry)
                {
                    req.CountryCode = Partner.CountryCode;
                }

                // Captured before the await so a later undo restores the country the user had
                // before this lookup, not one set while it ran.
                var countryCodeBeforeLookup = Partner.CountryCode;

                Result<PostalNumberDto> result = await Mediator.Send(req);
                // Drops stale replies. If the user typed "1000" and then "10000", a late reply for
                // "1000" no longer matches PostCode and is ignored.
                if (!Partner.PostCode.Equals(value))
                {
                    return;
                }

                // A hit overwrites city and country and records the values for a possible undo. A
                // miss undoes the previous automatic fill and, only in combined mode, unlocks the
                // city for manual entry.
                if (result is not null && result.Data is not null)
                {
                    var postalNumber = result.Data;
                    Partner.City = postalNumber.City;
                    Partner.CountryCode = postalNumber.CountryCode;
                    LastAutoPostalCode = value;
                    LastAutoCity = postalNumber.City;
                    LastAutoCountryCode = postalNumber.CountryCode;
                    CountryCodeBeforeLastAutoPostalCode = countryCodeBeforeLookup;
                    HasUnresolvedPostalCode = false;
                }
                else
                {
                    ClearCurrentAutoPostalCodeResult();
                    HasUnresolvedPostalCode = CommonParameters.LegalPersonCityLength == 0;
                }
            }
        }

        /// <summary>
        /// The automatic-fill test runs before the country is overwritten, because afterwards the
        /// country no longer equals LastAutoCountryCode. If city and country came from a postal
        /// lookup and the new country is foreign, the city is emptied, unlocked in combined mode,
        /// and tracking is forgotten, so the next postal change does not undo it.
        /// </summary>
        async Task OnCountryChanged(string value)
        {
            var cityAndCountryAutoFilled = IsCurrentCityAndCountryAutoFilled();
            Partner.CountryCode = value;
            if (cityAndCountryAutoFilled && IsForeignCountry)
            {
                Partner.City = string.Empty;
                HasUnresolvedPostalCode = CommonParameters.LegalPersonCityLength == 0;
                ClearAutoPostalCodeTracking();
            }

            await Task.Delay(10);

            GetCountryByIdQuery req = new GetCountryByIdQuery() { Id = value };

            // Partner.Country is updated only on success with data; otherwise it keeps the
            // previous country object while CountryCode already holds the new code.
            Result<CountryDto> result = await Mediator.Send(req);
            if (result is not null && result.Succeeded)
            {
                if (result.Data is not null)
                {
                    Partner.Country = result.Data;
                }
            }
        }

        /// <summary>
        /// TypeId changes at once, and the full type object follows from the query. On failure
        /// LegalPersonType keeps its previous value.
        /// </summary>
        async Task OnTypeChanged(string value)
        {
            Partner.TypeId = value;
            await Task.Delay(10);

            GetLegalPersonTypeByIdQuery req = new GetLegalPersonTypeByIdQuery() { Id = value };

            Result<LegalPersonTypeDto> result = await Mediator.Send(req);
            if (result is not null && result.Succeeded)
            {
                if (result.Data is not null)
                {
                    Partner.LegalPersonType = result.Data;
                }
            }
        }

        /// <summary>
        /// Assigns a new UUID to a record without an Id, works out whether it was edited, logs
        /// every field, and returns a boxed ValueTuple&lt;bool, LegalPersonInfoDto&gt;. The host
        /// must unpack it as that tuple type.
        /// </summary>
        public async Task<object?> GetComponentData()
        {
            if (string.IsNullOrEmpty(Partner.Id))
            {
                Partner.Id = GuidHelper.GetUUID();
            }

            // Counts as edited when no snapshot exists, which happens if Partner was null during
            // initialization, or when IsEqual finds a difference. The Id assignment above happens
            // before this comparison.
            var edited = StartingPartner is null || !StartingPartner.IsEqual(Partner);

            Logger.AddToLog("LegalPerson", "Name: " + this.Partner.Name);
            Logger.AddToLog("LegalPerson", "Address: " + this.Partner.Address);
            Logger.AddToLog("LegalPerson", "Postal code: " + this.Partner.PostCode);
            Logger.AddToLog("LegalPerson", "City: " + this.Partner.City);
            Logger.AddToLog("LegalPerson", "Country: " + this.Partner.CountryCode);
            Logger.AddToLog("LegalPerson", "Phone number: " + this.Partner.PhoneNumber);
            Logger.AddToLog("LegalPerson", "Email: " + this.Partner.EMail);
            Logger.AddToLog("LegalPerson", "VAT number: " + this.Partner.VatNumber);
            Logger.AddToLog("LegalPerson", "Registration number: " + this.Partner.RegistrationNumber);
            Logger.AddToLog("LegalPerson", $"VAT liability: {this.Partner.VATLiability}");
            Logger.AddToLog("LegalPerson", $"Is edited: {edited}");

            return await Task.FromResult<(bool, LegalPersonInfoDto)>((edited, Partner));
        }

        /// <summary>
        /// Recomputes every field flag from Partner, re-renders so the red fields and messages
        /// appear, and returns the combined result.
        /// </summary>
        public async Task<bool> IsValid()
        {
            // Empty or whitespace-only names fail. The length limit is applied to the untrimmed
            // name, so surrounding spaces count against it.
            IsNameOk = !string.IsNullOrEmpty(Partner.Name.Trim()) && Partner.Name.Length <= CommonParameters.LegalPersonNameLength;
            IsAddressOk = Partner.Address.Length <= CommonParameters.LegalPersonAddressLength;
            IsPostCodeOk = IsPostCodeLengthOk();
            IsCityOk = IsCityLengthOk();
            IsPhoneNumberOk = Partner.PhoneNumber.Length <= CommonParameters.LegalPersonPhoneNumberLength;
            IsEmailOk = Partner.EMail.Length <= CommonParameters.LegalPersonEmailLength;

            // The tax-number check runs only when both the installation and the partner are
            // Croatian; otherwise IsTaxNumberOk keeps its last value, which starts as true.
            if (CommonParameters.Country == Common.Enumerations.Country.Croatia && Partner.CountryCode == Common.Enumerations.Country.Croatia.GetCode())
            {
                IsTaxNumberOk = TaxNumberHelper.IsCroatianTax(Partner.VatNumber);
            }

            // A VAT number is required unless the liability is No or NoData.
            IsVATLiabilityOk = (Partner.VATLiability == VATLiability.No || Partner.VATLiability == VATLiability.NoData)
                || (!string.IsNullOrEmpty(Partner.VatNumber));

            IsRegistrationNumberOk = string.IsNullOrEmpty(Partner.RegistrationNumber)
                || Partner.RegistrationNumber.Length <= 10;

            IsOk =
                IsNameOk &&
                IsAddressOk &&
                IsPostCodeOk &&
                IsCityOk &&
                IsPhoneNumberOk &&
                IsEmailOk &&
                IsTaxNumberOk &&
                IsVATLiabilityOk &&
                IsRegistrationNumberOk;

            // InvokeAsync lets a host call this from outside the component's render context and
            // still trigger the re-render.
            await InvokeAsync(StateHasChanged);

            return IsOk;
        }

        /// <summary>
        /// Enter or Tab moves focus forward through Components, and Shift moves it backward,
        /// skipping null slots. With nothing focused, IndexOf gives -1, so forward starts at 0 and
        /// backward clamps Max(-2, 0) to 0.
        /// </summary>
        async Task OnKeyDown(KeyboardEventArgs args)
        {
            if (args.Key.Equals("Enter") || args.Key.Equals("Tab"))
            {
                if (args.ShiftKey)
                {
                    // Backward search stops at slot 0 even if it is null; FocusSelectedField then
                    // does nothing.
                    int index = Math.Max(Array.IndexOf(Components, FocusedField) - 1, 0);
                    for (; this.Components[index] is null && index > 0; index--)
                    {
                    }
                    await FocusSelectedField(this.Components[index]!);
                }
                else
                {
                    // Forward example: focus on slot 1 (address) with no street-number field moves
                    // to slot 2, which is null, so the loop steps on to slot 3, the post code.
                    var index = Math.Min(Array.IndexOf(Components, FocusedField) + 1, Components.Length - 1);
                    for (; this.Components[index] is null && index < Components.Length - 1; index++)
                    {
                    }
                    await FocusSelectedField(this.Components[index]!);
                }
            }
        }

        /// <summary>
        /// The click handler records the clicked field and focuses it, so the next Enter/Tab starts
        /// from there.
        /// </summary>
        Task OnFieldClick((MouseEventArgs MouseEventArgs, ComponentBase Component) args)
        {
            this.FocusedField = args.Component;
            return FocusSelectedField(FocusedField);
        }

        /// <summary>
        /// Matches the exact runtime type, so subclasses of these three types are not focused. Any
        /// other non-null component still becomes FocusedField but gets no focus call.
        /// </summary>
        Task FocusSelectedField(ComponentBase selectedField)
        {
            if (selectedField is not null)
            {
                this.FocusedField = selectedField;
                if (FocusedField.GetType() == typeof(TelerikTextBox))
                {
                    return ((TelerikTextBox)FocusedField).FocusAsync();
                }
                else if (FocusedField.GetType() == typeof(SLabelTextBox))
                {
                    return ((SLabelTextBox)FocusedField).Focus();
                }
                else if (FocusedField.GetType() == typeof(TelerikCheckBox<bool>))
                {
                    return ((TelerikCheckBox<bool>)FocusedField).FocusAsync();
                }
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// The dialog lists postal codes of the current country, or all of them when no country is
        /// set, ordered by Code. A pick fills code, city and country and records them for undo. The
        /// prior country is set to null, so undoing a picked code empties the country.
        /// </summary>
        async Task OnPostalCodeSearch()
        {
            var (isSuccessful, postalCode) = await PosDialogService.GetCodeTableDialog<PostalNumber, PostalNumberDto>(
                EntityFilter: param =>
                {
                    return string.IsNullOrEmpty(Partner.CountryCode) || param.CountryCode == Partner.CountryCode;
                },
                OrderField: "Code");

            if (isSuccessful)
            {
                Partner.PostCode = postalCode?.Code ?? string.Empty;
                Partner.City = postalCode?.City ?? string.Empty;
                Partner.CountryCode = postalCode?.CountryCode ?? string.Empty;
                LastAutoPostalCode = postalCode?.Code;
                LastAutoCity = postalCode?.City;
                LastAutoCountryCode = postalCode?.CountryCode;
                CountryCodeBeforeLastAutoPostalCode = null;
                HasUnresolvedPostalCode = false;
            }
        }

        /// <summary>
        /// True only while a recorded fill exists and both city and country still equal the
        /// recorded values under ordinal, case-sensitive comparison. Any user edit to either one
        /// ends the automatic state.
        /// </summary>
        private bool IsCurrentCityAndCountryAutoFilled()
        {
            return !string.IsNullOrEmpty(LastAutoPostalCode)
                && Partner.City.Equals(LastAutoCity)
                && Partner.CountryCode.Equals(LastAutoCountryCode);
        }

        /// <summary>
        /// When the user has already changed city or country, their values stay and only the
        /// tracking is forgotten. Otherwise the automatic city is emptied and the country goes back
        /// to what it was before the lookup.
        /// </summary>
        private void ClearCurrentAutoPostalCodeResult()
        {
            if (!IsCurrentCityAndCountryAutoFilled())
            {
                ClearAutoPostalCodeTracking();
                return;
            }

            Partner.City = string.Empty;
            if (Partner.CountryCode.Equals(LastAutoCountryCode))
            {
                Partner.CountryCode = CountryCodeBeforeLastAutoPostalCode ?? string.Empty;
            }

            ClearAutoPostalCodeTracking();
        }

        /// <summary>
        /// Forgets the last automatic fill without touching Partner, so no later change will undo
        /// anything.
        /// </summary>
        private void ClearAutoPostalCodeTracking()
        {
            LastAutoPostalCode = null;
            LastAutoCity = null;
            LastAutoCountryCode = null;
            CountryCodeBeforeLastAutoPostalCode = null;
        }

        /// <summary>
        /// A configured length of zero or less means no limit, returned as int.MaxValue for the
        /// MaxLength parameter.
        /// </summary>
        private static int GetConfiguredMaxLength(int configuredLength)
        {
            return configuredLength <= 0 ? int.MaxValue : configuredLength;
        }

        /// <summary>
        /// Space left for one part of the combined field. With a limit of 10 and the other part
        /// "Paris", 10 - (5 + 1) gives 4. An empty other part leaves all 10, and the result never
        /// drops below 0.
        /// </summary>
        private int GetAvailableCombinedPostalCityLength(string? otherValue)
        {
            var maxLength = CommonParameters.LegalPersonPostCodeLength;
            if (maxLength <= 0)
            {
                return int.MaxValue;
            }

            var otherValueLength = string.IsNullOrEmpty(otherValue) ? 0 : otherValue.Length + 1;
            return Math.Max(maxLength - otherValueLength, 0);
        }

        /// <summary>
        /// In combined mode this check and IsCityLengthOk run the same combined check, so both
        /// flags fail together and the single shared message appears.
        /// </summary>
        private bool IsPostCodeLengthOk()
        {
            if (UsesCombinedPostalCityField)
            {
                return IsCombinedPostalCityLengthOk();
            }

            var maxLength = CommonParameters.LegalPersonPostCodeLength;
            return maxLength <= 0 || Partner.PostCode.Length <= maxLength;
        }

        private bool IsCityLengthOk()
        {
            if (UsesCombinedPostalCityField)
            {
                return IsCombinedPostalCityLengthOk();
            }

            var maxLength = CommonParameters.LegalPersonCityLength;
            return maxLength <= 0 || Partner.City.Length <= maxLength;
        }

        /// <summary>
        /// A non-positive limit disables the check; otherwise the joined "postcode city" length
        /// must fit LegalPersonPostCodeLength.
        /// </summary>
        private bool IsCombinedPostalCityLengthOk()
        {
            var maxLength = CommonParameters.LegalPersonPostCodeLength;
            return maxLength <= 0 || GetCombinedPostalCityLength() <= maxLength;
        }

        /// <summary>
        /// Length of the joined text; the space counts only when both parts are present. For
        /// example, "10000" and "Paris" give 5 + 1 + 5 = 11, matching the arithmetic in
        /// GetAvailableCombinedPostalCityLength.
        /// </summary>
        private int GetCombinedPostalCityLength()
        {
            if (string.IsNullOrEmpty(Partner.PostCode))
            {
                return Partner.City.Length;
            }

            if (string.IsNullOrEmpty(Partner.City))
            {
                return Partner.PostCode.Length;
            }

            return Partner.PostCode.Length + 1 + Partner.City.Length;
        }
    }
}
