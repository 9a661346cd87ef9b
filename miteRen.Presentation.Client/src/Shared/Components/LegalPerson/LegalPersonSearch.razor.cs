/*
 * Provides a legal-person search box. Typed text of three or more characters is sent through
 * MediatR as a tax-number query or a name query, and the results are kept in Partners, with
 * database hits ahead of business-directory hits. Committing a listed entry opens an add/edit
 * dialog, reports the choice through OnSelect, starts an advances lookup, and may compare the
 * partner with business-directory data to offer an update. SearchVersion is a counter shared by
 * the search, Clear and Escape handling, so a superseded search stops adding results and leaves
 * loading and focus alone. Parents drive the component through SetPartner, Clear, ShowAdvances and
 * SetFocus, and can await AdvanceTask.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Telerik.Blazor.Components;
using miteRen.Common.DTOs;
using miteRen.Common.Enumerations;
using miteRen.Common.Models;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Core.Application.Client.Features.RPC.BusinessDirectory.Queries;
using miteRen.Core.Application.Client.Features.RPC.LegalPerson.Queries;
using miteRen.Presentation.Client.Shared.Components.LegalPerson;
using miteRen.Presentation.Client.Services.Dialog;
using miteRen.Core.Application.Client.Features.LegalPersons.Queries;
using miteRen.Common.Helpers;
using AutoMapper;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using GeneratedLocalization.miteRen.Common.Localization;
using miteRen.Common.UI.Services.Dialog;
using MediatR;
using miteRen.Common.Interfaces;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Exceptions;
using Grpc.Core;

namespace miteRen.Presentation.Client.Shared.Components.LegalPerson;

public partial class LegalPersonSearch : ComponentBase
{
    #region Properties

    /// <summary>
    /// Passed to the JavaScript focus helper after each search, so it must identify this
    /// component's input on the page.
    /// </summary>
    [Parameter] public string Id { get; set; } = "legal-person-search";
    [Parameter] public string Label { get; set; } = string.Empty;

    [Parameter] public string Class { get; set; } = string.Empty;
    [Parameter] public string FieldClass { get; set; } = string.Empty;
    [Parameter] public string LabelClass { get; set; } = string.Empty;

    [Parameter] public LegalPersonDto? SelectedValue { get; set; }

    [Parameter] public string? Placeholder { get; set; }

    [Parameter] public bool IsSelectedValueNew { get; set; }

    [Parameter] public string? Width { get; set; }

    /// <summary>
    /// Raised with the chosen partner and how it was obtained. RefreshPartner can also raise it
    /// with a null partner and Normal when the directory record is gone.
    /// </summary>
    [Parameter] public EventCallback<(LegalPersonInfoDto legalPerson, LegalPersonSelectionType selectionType)> OnSelect { get; set; }

    [Parameter] public EventCallback<AdvanceDto> OnSelectAdvance { get; set; }

    [Parameter] public EventCallback<bool> OnClear { get; set; }

    [Parameter] public EventCallback<List<AdvanceDto>> OnAdvancesFound { get; set; }

    [Parameter] public bool Enabled { get; set; } = true;

    [Parameter] public bool AllowButtons { get; set; } = true;

    [Parameter] public bool ShowAddButton { get; set; }

    [Parameter] public bool AllowRetailAdvances { get; set; } = true;

    /// <summary>
    /// Handed unchanged to the advances dialog as its "UsedAdvances" parameter.
    /// </summary>
    [Parameter] public List<AdvanceDto> UsedAdvances { get; set; } = new();

    /// <summary>
    /// Counts as selected only when the partner has a non-empty Id, so a partner object with an
    /// empty Id still lets searching continue.
    /// </summary>
    private bool HasSelectedLegalPerson => !string.IsNullOrEmpty(SelectedPartner?.Id);

    /// <summary>
    /// The open-advances prompt in GetAdvances appears only when this is above zero.
    /// </summary>
    [Parameter] public decimal DocumentValue { get; set; }

    [Parameter] public EventCallback OnAdvancesDisplayed { get; set; }

    public LegalPersonInfoDto? SelectedPartner { get; set; } = null;


    public List<LegalPersonInfoDto> Partners { get; set; } = new();

    private string AutoCompleteValue { get; set; } = string.Empty;

    private TelerikAutoComplete<LegalPersonInfoDto>? AutoComplete { get; set; }
    /// <summary>
    /// Business-directory record used to check the selected partner. SelectPartner fills it,
    /// RefreshPartner applies it, and HideButton and Clear drop it.
    /// </summary>
    private BusinessDirectoryDto? VPIPartner { get; set; }
    /// <summary>
    /// Set when the selected partner's name, address or VAT number differs from VPIPartner.
    /// </summary>
    private bool ShowButton { get; set; }

    /// <summary>
    /// The advances lookup started by SelectPartner. It is not awaited there, so callers that need
    /// the advances loaded can await it.
    /// </summary>
    public Task? AdvanceTask { get; private set; }
    /// <summary>
    /// Incremented by every search call, by Clear and by Escape. A search whose captured value no
    /// longer matches it has been superseded.
    /// </summary>
    private int SearchVersion { get; set; }
    #endregion

    #region Injected Services

    [Inject] private IJSRuntime JS { get; set; } = null!;
    [Inject] private ICodeTableCacheService CodeTableCacheService { get; set; } = null!;
    [Inject] private ICommonParametersLoader ParametersLoader { get; set; } = null!;
    [Inject] private IPosDialogService PosDialogService { get; set; } = null!;
    [Inject] private ISDialogService DialogService { get; set; } = null!;
    [Inject] private CommonLocalizer CommonLoc { get; set; } = null!;
    [Inject] private ClientLocalizer Loc { get; set; } = null!;
    [Inject] private IMediator Mediator { get; set; } = null!;
    [Inject] private IMapper Mapper { get; set; } = null!;

    #endregion

    #region CSS
    /// <summary>
    /// Joins the non-blank classes with spaces. For example, Label "Partner" and Class "wide" give
    /// "LegalPersonContainer label-input wide".
    /// </summary>
    private string RootClass => string.Join(" ", new[] {
        "LegalPersonContainer",
        !string.IsNullOrWhiteSpace(Label) ? "label-input" : string.Empty,
        Class
    }.Where(c => !string.IsNullOrWhiteSpace(c)));

    private string PlaceholderText
    {
        get
        {
            if (!Enabled)
                return string.Empty;

            // An explicit Placeholder wins. Otherwise a visible label means no placeholder, and
            // without a label the localized partner text is shown.
            return Placeholder ?? (!string.IsNullOrWhiteSpace(Label) ? string.Empty : Loc.GetLegalPersonsPartner());
        }
    }
    #endregion

    #region Search
    private bool IsLoading;
    private async Task OnValueChanged(string value)
    {
        // Captures this call's version before any await, so later checks can tell whether a newer
        // keystroke, Clear or Escape has happened meanwhile.
        int searchVersion = ++SearchVersion;
        try
        {
            // With a partner selected, non-empty text is ignored, so the committed display text
            // does not trigger a new search.
            if (HasSelectedLegalPerson && !string.IsNullOrEmpty(value))
                return;

            // Emptying the box while a partner is selected drops the selection and tells the
            // parent through OnClear.
            if (HasSelectedLegalPerson && string.IsNullOrEmpty(value))
            {
                SelectedPartner = null;
                AutoCompleteValue = string.Empty;
                LastChange = null;
                await OnClear.InvokeAsync(true);
                return;
            }

            AutoCompleteValue = value ?? string.Empty;

            // Text equal to a listed partner's ToString() is a commit of that entry, so the
            // current list is kept for OnChange to find it.
            bool isFullSelection = Partners.Any(partner => partner.ToString().Equals(AutoCompleteValue));

            // Matches a parenthesized digit run, a space and a name, optionally followed by
            // comma-separated parts. For example, "(123) Name, Street 5, 1000 City" matches. Such
            // text is not sent as a name query.
            bool isComplexString = System.Text.RegularExpressions.Regex.IsMatch(
                AutoCompleteValue,
                @"^\(\d+\)\s[^,]+(?:,\s[^,]+(?:\s[^,]+)?)?(?:,\s\d+(?:\s[^,]+)?)?(?:,\s\d+)?$"
            );

            if (!isFullSelection)
                Partners = new List<LegalPersonInfoDto>();

            IsLoading = true;

            // One or two characters clear the list without querying. From the third character on,
            // a search runs unless the text is a full selection.
            if (!isFullSelection && !string.IsNullOrEmpty(AutoCompleteValue) && AutoCompleteValue.Length >= 3)
            {
                // Country 0 is passed when common parameters are not loaded.
                if (TaxNumberHelper.IsTaxNumber(AutoCompleteValue, ParametersLoader.CommonParameters?.Country ?? 0))
                {
                    GetLegalPersonByVATQuery query = new GetLegalPersonByVATQuery()
                    {
                        VAT = AutoCompleteValue,
                        UseVPI = true
                    };

                    Result<List<LegalPersonSearchDto>>? legalPersonResult =
                        await Mediator.Send(query);

                    if (legalPersonResult?.Succeeded == true && legalPersonResult.Data is not null)
                    {
                        foreach (LegalPersonSearchDto dto in legalPersonResult.Data)
                        {
                            // Stops adding results once a newer search, Clear or Escape has
                            // changed SearchVersion during the await.
                            if (searchVersion != SearchVersion)
                                return;

                            LegalPersonInfoDto partner = Mapper.Map<LegalPersonInfoDto>(dto);
                            AddPartnerToResults(partner);
                        }
                    }
                }
                else if (!isComplexString)
                {
                    GetLegalPersonByNameQuery query = new GetLegalPersonByNameQuery()
                    {
                        Name = AutoCompleteValue,
                        UseVPI = true
                    };

                    Result<List<LegalPersonSearchDto>>? legalPersonResult =
                        await Mediator.Send(query);

                    if (legalPersonResult?.Succeeded == true && legalPersonResult.Data is not null)
                    {
                        foreach (LegalPersonSearchDto dto in legalPersonResult.Data)
                        {
                            if (searchVersion != SearchVersion)
                                return;

                            LegalPersonInfoDto partner = Mapper.Map<LegalPersonInfoDto>(dto);
                            AddPartnerToResults(partner);
                        }
                    }
                }
            }
            else
            {
                // Only an empty value resets everything here; a full selection or a short string
                // falls through without changes.
                if (string.IsNullOrEmpty(value))
                {
                    Partners = new List<LegalPersonInfoDto>() { };

                    LastChange = null;
                    VPIPartner = null;
                    ShowButton = false;
                    SelectedPartner = null;

                    await OnClear.InvokeAsync(true);
                }
            }
        }
        finally
        {
            // Only the latest search refocuses the input and ends loading, so an older, slower
            // search cannot hide the spinner of a newer one.
            if (searchVersion == SearchVersion)
            {
                await JS.InvokeVoidAsync("focusTelerikAutoCompleteFirst", Id);
                IsLoading = false;
            }
        }
    }
    #endregion

    #region Events
    private string? LastChange { get; set; } = null;

    /// <summary>
    /// The autocomplete commits its text (pick, Enter or blur): text equal to a listed partner's
    /// ToString() selects that partner, once per committed value.
    /// </summary>
    private async Task OnChange(object value)
    {
        // A repeat of LastChange is ignored, so one committed value opens the dialog only once.
        // Clear, AddPartner and EditPartner reset or preset LastChange to control this.
        string? text = value as string;
        if (string.IsNullOrEmpty(text) || text.Equals(LastChange))
            return;

        LegalPersonInfoDto? partner = Partners.FirstOrDefault(p => p.ToString().Equals(text));
        if (partner is null)
            return;

        LastChange = text;
        await SelectPartner(partner);
    }

    /// <summary>
    /// With ShowDialog, the partner goes through the add/edit dialog and, if accepted, may be
    /// checked against the business directory. Without it, the partner is taken as is with
    /// selection type Normal.
    /// </summary>
    private async Task SelectPartner(LegalPersonInfoDto Partner, bool ShowDialog = true, bool InvokeCallback = true)
    {
        if (ShowDialog)
        {
            // The dialog returns whether fields were edited, the resulting person, and whether the
            // user accepted.
            var (editedPartner, legalPerson, isAdded) =
                await PosDialogService.GetLegalPersonAddDialog(Partner);

            if (legalPerson is not null && isAdded)
            {
                SelectedPartner = legalPerson;
                AutoCompleteValue = SelectedPartner.ToString();

                if (InvokeCallback)
                {
                    legalPerson.SelectionType = GetSelectionType(legalPerson, editedPartner);
                    await OnSelect.InvokeAsync((legalPerson, legalPerson.SelectionType));
                }

                // Started without awaiting so the directory check below runs while advances load;
                // ShowDialog also lets it prompt about open advances.
                AdvanceTask = GetAdvances(ShowDialog);

                // The directory check runs only for database partners, and only when no directory
                // record is held yet or the held one has a tax number different from the partner's
                // VAT number.
                if ((SelectedPartner.ResponseType is not (LegalPersonResponse.VPI or LegalPersonResponse.Manual))
                    && (VPIPartner is null
                        || !(string.IsNullOrEmpty(VPIPartner.TaxNumber)
                            || VPIPartner.TaxNumber.Equals(SelectedPartner.VatNumber))))
                {
                    // A registration number is preferred as the lookup key; the VAT lookup is used
                    // only without one and accepts exactly one match.
                    if (!string.IsNullOrEmpty(SelectedPartner.RegistrationNumber))
                    {
                        GetBusinessDirectoryRegistrationNumberQuery registrationNumberQuery = new GetBusinessDirectoryRegistrationNumberQuery()
                        {
                            RegistrationNumber = SelectedPartner.RegistrationNumber
                        };

                        var vatResult = await Mediator.Send(registrationNumberQuery);
                        if (vatResult.Data is not null)
                        {
                            VPIPartner = vatResult.Data;
                        }
                    }
                    else if (!string.IsNullOrEmpty(SelectedPartner.VatNumber))
                    {
                        GetBusinessDirectoryTaxQuery businessDirectoryTaxQuery = new GetBusinessDirectoryTaxQuery()
                        {
                            TaxNumbers = new List<string>()
                            {
                                SelectedPartner.VatNumber
                            }
                        };

                        var vatResult = await Mediator.Send(businessDirectoryTaxQuery);
                        if (vatResult.Data is not null && vatResult.Data.Count == 1)
                        {
                            VPIPartner = vatResult.Data.FirstOrDefault();
                        }
                    }

                    if (VPIPartner is not null)
                    {
                        LegalPersonInfoDto mappedPartner = Mapper.Map<LegalPersonInfoDto>(VPIPartner);


                        // All comparisons are case-insensitive through ToUpperInvariant. A missing
                        // directory short name or tax number counts as a mismatch.
                        bool nameCheck = !SelectedPartner?.Name.ToUpperInvariant()
                            .Equals(VPIPartner.ShortName?.ToUpperInvariant()) ?? true;

                        string fullAddress = String.Empty;

                        if (!string.IsNullOrEmpty(SelectedPartner?.StreetNumber))
                        {
                            // Builds "ADDRESS NUMBER, POSTCODE CITY", or "ADDRESS, POSTCODE CITY"
                            // without a street number, for example "MAIN ST 5, 1000 CITY".
                            fullAddress =
                                $"{SelectedPartner?.Address.ToUpperInvariant()} {SelectedPartner?.StreetNumber.ToUpperInvariant()}, {SelectedPartner?.PostCode.ToUpperInvariant()} {SelectedPartner?.City.ToUpperInvariant()}";
                        }
                        else
                        {
                            fullAddress =
                                $"{SelectedPartner?.Address.ToUpperInvariant()}, {SelectedPartner?.PostCode.ToUpperInvariant()} {SelectedPartner?.City.ToUpperInvariant()}";
                        }

                        // The directory keeps the number in Address and the city in PostalCode
                        // ("1000 CITY"), so "ADDRESS, POSTALCODE" has the same form as the stored
                        // "ADDRESS [NUMBER], POSTCODE CITY".
                        string otherAddress = $"{VPIPartner.Address?.ToUpperInvariant()}, {VPIPartner.PostalCode?.ToUpperInvariant()}";
                        // Any single mismatch in name, address or VAT number is enough to set
                        // ShowButton.
                        bool addressCheck = !fullAddress.Equals(otherAddress);

                        bool vatNumberCheck = !SelectedPartner?.VatNumber.ToUpperInvariant().Equals(VPIPartner.TaxNumber?.ToUpperInvariant()) ?? true;

                        ShowButton = nameCheck || addressCheck || vatNumberCheck;
                    }
                }
            }
            else
            {
                // Rejecting the dialog clears the whole selection and raises OnClear.
                await Clear();
            }
        }
        else
        {
            SelectedPartner = Partner;

            if (InvokeCallback)
                await InvokeAsync(async () => { await OnSelect.InvokeAsync((Partner, LegalPersonSelectionType.Normal)); });
                

            AdvanceTask = GetAdvances(ShowDialog);
        }

        InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Maps the search result to LegalPersonInfoDto and delegates to the other overload.
    /// </summary>
    public async Task<LegalPersonInfoDto?> SetPartner(LegalPersonSearchDto dto, bool ShowDialog = false, bool InvokeCallback = true)
    {
        return await SetPartner(Mapper.Map<LegalPersonInfoDto>(dto), ShowDialog, InvokeCallback);
    }

    /// <summary>
    /// Puts the partner's display text in the box before selecting. The returned SelectedPartner is
    /// null when the dialog was rejected and Clear ran.
    /// </summary>
    public async Task<LegalPersonInfoDto?> SetPartner(LegalPersonInfoDto dto, bool ShowDialog = false, bool InvokeCallback = true)
    {
        AutoCompleteValue = dto?.ToString() ?? string.Empty;
        await SelectPartner(dto!, ShowDialog: ShowDialog, InvokeCallback: InvokeCallback);
        InvokeAsync(StateHasChanged);

        return SelectedPartner;
    }

    public Task Refresh()
    {
        return InvokeAsync(StateHasChanged);
    }

    public Task SetFocus()
    {
        return AutoComplete?.FocusAsync() ?? Task.CompletedTask;
    }

    public Task Clear(bool invokeOnClear = true, bool onChangeTrigger = true)
    {
        // Runs on the renderer's context so it can be called from outside a UI event.
        return InvokeAsync(async () =>
        {
            // Bumping the version makes any in-flight search stop adding results and skip its
            // focus and loading update.
            SearchVersion++;
            // OnClear runs before the fields are reset, and onChangeTrigger is passed through to
            // the parent unchanged.
            if (invokeOnClear)
                await OnClear.InvokeAsync(onChangeTrigger);

            AutoCompleteValue = string.Empty;
            SelectedValue = null;
            LastChange = null;
            Partners = new();
            SelectedPartner = null;
            VPIPartner = null;
            ShowButton = false;

            // Already done by the two lines above; kept here as the shared reset path.
            HideButton();

            StateHasChanged();
        });
    }

    public Task ShowAdvances()
    {
        return InvokeAsync(async () =>
        {
            if (SelectedPartner != null)
            {
                // Marked before the dialog opens, so the flag is set even if the user closes it.
                SelectedPartner.HasDisplayedAdvances = true;
                await OnAdvancesDisplayed.InvokeAsync();

                SDialogResult? advanceDialogResult = await (DialogService.Show<LegalPersonAdvances>(
                        Loc.GetLegalPersonsAdvancesTitle(),
                        p =>
                        {
                            p.Add("LegalPerson", SelectedPartner);
                            p.Add("UsedAdvances", UsedAdvances);
                        },
                        o =>
                        {
                            o.AddConfirmCancelButton((c) => { c.Name = CommonLoc.GetButtonsbtnConfirm(); }, (c) => { c.Name = CommonLoc.GetCommonTextClose(); });
                        })).Result;


                // Only a confirmed submit button with an AdvanceDto as data reaches
                // OnSelectAdvance; cancel or close does nothing.
                if (advanceDialogResult is not null && !advanceDialogResult.Cancelled && advanceDialogResult.BtnId?.Submit is true)
                {
                    if (advanceDialogResult.Data is AdvanceDto advance)
                    {
                        await OnSelectAdvance.InvokeAsync(advance);
                    }
                }
            }
        });
    }

    private void OnKeyDown(KeyboardEventArgs args)
    {
        // Enter opens the dropdown list instead of committing text.
        if (args.Key.Equals("Enter"))
        {
            AutoComplete?.Open();
            return;
        }

        // Escape drops the text, selection and results and cancels pending searches, but does not
        // raise OnClear or reset LastChange.
        if (args.Key.Equals("Escape"))
        {
            SearchVersion++;
            AutoCompleteValue = string.Empty;
            SelectedPartner = null;
            Partners = new List<LegalPersonInfoDto>();

            HideButton();
        }
    }

    #endregion

    /// <summary>
    /// Loads the selected partner's advances by VAT and Id, stores them on the partner, and raises
    /// OnAdvancesFound. With ShowDialog, it can also prompt the user and open ShowAdvances.
    /// </summary>
    private async Task GetAdvances(bool ShowDialog = true)
    {
        try
        {
            if (SelectedPartner != null)
            {
                GetLegalPersonAdvancesBackendQuery query = new GetLegalPersonAdvancesBackendQuery()
                {
                    VAT = SelectedPartner.VatNumber,
                    Id = SelectedPartner.Id,
                    AllowRetailAdvances = AllowRetailAdvances
                };

                var advancesResult = await Mediator.Send(query);

                // Checked again after the await, because Clear or Escape may have removed the
                // selection while the query ran.
                if (SelectedPartner != null)
                {
                    // An empty or failed result leaves the partner's Advances unchanged and raises
                    // nothing.
                    if (advancesResult != null
                        && advancesResult.Succeeded
                        && advancesResult.Data != null
                        && advancesResult.Data.Any())
                    {
                        SelectedPartner.Advances = advancesResult.Data;

                        await InvokeAsync(async () =>
                        {
                            await OnAdvancesFound.InvokeAsync(advancesResult.Data);
                            StateHasChanged();
                        });
                    }

                    if (SelectedPartner != null
                        && SelectedPartner.HasOpenAdvances
                        && ShowDialog
                        && DocumentValue > 0)
                    {
                        // A Guid Id shows the name alone; any other Id is prefixed, for example Id
                        // "42" and name "Acme" give "(42) Acme".
                        if (await PosDialogService.GetLegalPersonOpenAdvancesPrompt(
                                Guid.TryParse(SelectedPartner.Id, out _)
                                    ? SelectedPartner.Name ?? ""
                                    : $"({SelectedPartner.Id}) {SelectedPartner.Name}") == true)
                            await InvokeAsync(async () => await ShowAdvances());
                    }
                }
            }
        }
        catch (NoInternetAccessException) { }
        catch (RpcException) { }

    }
    /// <summary>
    /// Shows the stored and directory data side by side. On confirmation, the partner is either
    /// overwritten with directory data or, when no directory record is held, unselected.
    /// </summary>
    private async Task RefreshPartner()
    {
        if (SelectedPartner is not null)
        {
            var partnerDialogResult = await (DialogService.Show<LegalPersonOutdated>(
                Loc.GetLegalPersonsDataIsNotEqual(),
                o =>
                {
                    if (SelectedPartner is not null)
                        o.Add("SelectedPartner", SelectedPartner);

                    if (VPIPartner is not null)
                        o.Add("VPIPartner", VPIPartner);
                },
                o =>
                {
                    o.AddConfirmCancelButton();
                })).Result;

            if (partnerDialogResult is not null)
            {
                if (!partnerDialogResult.Cancelled)
                {
                    if (partnerDialogResult.HasConfirmed)
                    {
                        // The Id is saved and restored after UpdateLegalPerson, so the partner
                        // keeps its identity while taking the directory fields.
                        var id = SelectedPartner.Id;

                        if (VPIPartner is not null)
                        {
                            SelectedPartner.UpdateLegalPerson(VPIPartner);
                            AutoCompleteValue = SelectedPartner.ToString();
                            SelectedPartner.SelectionType = LegalPersonSelectionType.Updated;
                            SelectedPartner.Id = id;
                            await OnSelect.InvokeAsync((SelectedPartner, SelectedPartner?.SelectionType ?? LegalPersonSelectionType.Normal));
                        }
                        else
                        {
                            SelectedPartner = null;
                            AutoCompleteValue = string.Empty;
                            await OnSelect.InvokeAsync((SelectedPartner, SelectedPartner?.SelectionType ?? LegalPersonSelectionType.Normal));
                        }
                    }

                    // Any non-cancelled answer hides the button and drops the directory record,
                    // confirmed or not.
                    HideButton();
                }
            }
        }
    }

    /// <summary>
    /// An empty add dialog creates a partner that is added to the list and selected as New; no
    /// advances lookup runs.
    /// </summary>
    private async Task AddPartner()
    {
        var (_, legalPerson, isAdded) =
                await PosDialogService.GetLegalPersonAddDialog(null);

        if (legalPerson is not null && isAdded)
        {
            AutoCompleteValue = legalPerson.ToString();
            AddPartnerToResults(legalPerson);

            legalPerson.SelectionType = LegalPersonSelectionType.New;
            SelectedPartner = legalPerson;
            // Presetting LastChange stops the autocomplete's commit of this same text from opening
            // the dialog again in OnChange.
            LastChange = SelectedPartner.ToString();

            await OnSelect.InvokeAsync((legalPerson, legalPerson.SelectionType));
        }
    }

    /// <summary>
    /// Re-opens the dialog on the current partner and reselects the result with a type that
    /// reflects whether it was edited.
    /// </summary>
    private async Task EditPartner()
    {
        var (editedPartner, legalPerson, isAdded) =
                await PosDialogService.GetLegalPersonAddDialog(SelectedPartner);

        if (legalPerson is not null && isAdded)
        {
            AutoCompleteValue = legalPerson.ToString();
            AddPartnerToResults(legalPerson);

            SelectedPartner = legalPerson;
            LastChange = legalPerson.ToString();
            legalPerson.SelectionType = GetSelectionType(legalPerson, editedPartner);

            await OnSelect.InvokeAsync((legalPerson, legalPerson.SelectionType));
        }
    }

    /// <summary>
    /// Database hits go before the first directory (VPI) hit, and anything else is appended. For
    /// example, [Local A, VPI B] plus Backend C gives [Local A, Backend C, VPI B].
    /// </summary>
    private void AddPartnerToResults(LegalPersonInfoDto partner)
    {
        switch (partner.ResponseType)
        {
            case LegalPersonResponse.BackendDB:
            case LegalPersonResponse.LocalDB:

                int index = Partners.FindIndex(item => item.ResponseType is LegalPersonResponse.VPI);

                if (index >= 0)
                {
                    Partners.Insert(index, partner);
                    return;
                }
                break;
        }

        Partners.Add(partner);
    }

    /// <summary>
    /// Manual entries become NewManual, directory entries New, database entries Updated if edited
    /// and otherwise Normal, and any other type Normal.
    /// </summary>
    private LegalPersonSelectionType GetSelectionType(LegalPersonInfoDto legalPerson, bool edited)
    {
        if (legalPerson.ResponseType is LegalPersonResponse.Manual)
            return LegalPersonSelectionType.NewManual;

        if (legalPerson.ResponseType is LegalPersonResponse.VPI)
            return LegalPersonSelectionType.New;

        if (legalPerson.ResponseType is LegalPersonResponse.BackendDB || legalPerson.ResponseType is LegalPersonResponse.LocalDB)
        {
            if (edited)
                return LegalPersonSelectionType.Updated;

            return LegalPersonSelectionType.Normal;
        }

        return LegalPersonSelectionType.Normal;
    }

    /// <summary>
    /// Dropping VPIPartner makes the next dialog-based selection query the business directory
    /// again.
    /// </summary>
    private void HideButton()
    {
        ShowButton = false;
        VPIPartner = null;
    }
}
