/*
 * Covers two LegalPerson components. The search theory types a name and lets the mediator answer
 * GetLegalPersonByNameQuery with one hit. It then commits the hit's text, so the component
 * confirms the hit through the add dialog and reports it via OnSelect. Each response source must
 * map to its own selection type. The advances test ctrl-clicks the second advance row and reads
 * the component data it hands on.
 */
using AutoMapper;
using Bunit;
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;
using miteRen.Common.Models;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Core.Application.Client.Features.LegalPersons.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Presentation.Client.Services.Dialog;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Presentation.Client.Shared.Components.LegalPerson;

namespace Shared.Tests;

public class LegalPersonSearchTests
{
    /// <summary>
    /// A name search lists the partner; committing its text confirms it in the add dialog and
    /// reports it with the selection type its source gives (temporary customer id 0 stored, 1
    /// directory, 3 manual).
    /// </summary>
    [Theory]
    [InlineData(LegalPersonResponse.BackendDB, LegalPersonSelectionType.Normal)]
    [InlineData(LegalPersonResponse.VPI, LegalPersonSelectionType.New)]
    [InlineData(LegalPersonResponse.Manual, LegalPersonSelectionType.NewManual)]
    public void A_committed_search_result_is_selected_with_its_source_type(LegalPersonResponse source, LegalPersonSelectionType expected)
    {
        var found = new LegalPersonSearchDto { Id = "7", Name = "Acme", Address = "Main", PostCode = "1000", City = "Ljubljana", ResponseType = source };
        // Only a GetLegalPersonByNameQuery for exactly Acme gets the one-item result; other
        // requests answer null.
        var mediator = Empty.Of<IMediator>((m, a) => a?[0] is GetLegalPersonByNameQuery q && q.Name == "Acme"
            ? Task.FromResult(Result<List<LegalPersonSearchDto>>.Success([found]))
            : null);
        // The add dialog answers with the partner it was given as the second element and true as
        // the third, the same (_, partner, added) shape the dialog test checks, so every hit is
        // confirmed as added.
        var dialogs = Empty.Of<IPosDialogService>((m, a) => m.Name == nameof(IPosDialogService.GetLegalPersonAddDialog)
            ? Task.FromResult<(bool, LegalPersonInfoDto?, bool)>((false, (LegalPersonInfoDto?)a![0], true))
            : null);

        using var ctx = new BunitContext();
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        ctx.Services.AddSingleton<ClientLocalizer>(new KeyClientLocalizer());
        ctx.Services.AddSingleton<CommonLocalizer>(new KeyCommonLocalizer());
        ctx.Services.AddSingleton(mediator);
        ctx.Services.AddSingleton(dialogs);
        ctx.Services.AddSingleton(Empty.Of<ICodeTableCacheService>());
        ctx.Services.AddSingleton(Empty.Of<ICommonParametersLoader>());
        ctx.Services.AddSingleton(Empty.Of<ISDialogService>());
        // Search hits map onto LegalPersonInfoDto by matching member names; for example, Id 7 and
        // Name Acme carry over.
        ctx.Services.AddSingleton(new MapperConfiguration(c => c.CreateMap<LegalPersonSearchDto, LegalPersonInfoDto>()).CreateMapper());

        (LegalPersonInfoDto? person, LegalPersonSelectionType type)? selected = null;
        // OnSelect stores the partner and its selection type in selected, which stays null until
        // the component reports a choice.
        var cut = ctx.Render<LegalPersonSearch>(p => p
            .Add(c => c.OnSelect, ((LegalPersonInfoDto legalPerson, LegalPersonSelectionType selectionType) s) => selected = s));

        var input = cut.Find("input");
        // Typing Acme starts the name search; afterwards Partners holds the single hit, and Single
        // below fails on none or more.
        input.Input("Acme");
        // The committed text is taken from the hit's own ToString, so the test does not depend on
        // how the component formats a hit.
        var text = cut.Instance.Partners.Single().ToString();
        // Input sets the text and Change commits it; the input is found again each time because a
        // rerender can replace the element.
        cut.Find("input").Input(text);
        cut.Find("input").Change(text);

        Assert.NotNull(selected);
        Assert.Equal("7", selected!.Value.person!.Id);
        Assert.Equal(expected, selected.Value.type);
    }

    /// <summary>
    /// With an exhausted advance and one with money both selected, the one with money is handed on.
    /// </summary>
    [Fact]
    public async Task The_selected_advance_with_money_left_is_handed_on()
    {
        using var ctx = new BunitContext();
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        ctx.Services.AddSingleton<ClientLocalizer>(new KeyClientLocalizer());
        ctx.Services.AddSingleton<CommonLocalizer>(new KeyCommonLocalizer());
        ctx.Services.AddSingleton(Empty.Of<IMediator>());
        ctx.Services.AddSingleton(Empty.Of<ISDialogService>());
        ctx.Services.AddSingleton(Empty.Of<IMapper>());
        // The first advance has nothing available and the second has 50, so the second is the one
        // with money left.
        var person = new LegalPersonDto { Advances = [new() { InternalNumber = "1", Year = 2024, Available = 0 }, new() { InternalNumber = "2", Year = 2024, Available = 50 }] };
        var cut = ctx.Render<LegalPersonAdvances>(p => p.Add(c => c.LegalPerson, person));

        // Body row index 1 is advance 2, and the click is sent with CtrlKey set.
        cut.FindAll("tbody tr")[1].Click(new MouseEventArgs { CtrlKey = true });

        // GetComponentData returns an object, so it is cast to AdvanceDto; InternalNumber 2
        // identifies the advance with money left.
        var advance = (AdvanceDto)await cut.Instance.GetComponentData();
        Assert.Equal("2", advance.InternalNumber);
    }
}
