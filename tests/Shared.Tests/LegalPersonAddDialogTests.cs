/*
 * Renders the dialog host with bUnit, opens the partner dialog through PosDialogService, and
 * clicks the button whose text contains "(F9)". On a valid partner the awaited answer reports it
 * added and marked for the code table. On an over-long address the answer stays pending and only
 * the address field is marked. Open registers the localizers, dialog service, mapper, parameters
 * loader and other services the dialog needs, and returns the rendered provider with the service.
 */
using AutoMapper;
using Bunit;
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Localization;
using miteRen.Common.DTOs;
using miteRen.Common.Interfaces;
using miteRen.Common.Interfaces.Actions;
using miteRen.Common.Localization.Services;
using miteRen.Common.Localization.Shared.Interfaces;
using miteRen.Common.Models;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Shared.Components.Dialog;
using miteRen.Core.Application.Client.Services;
using miteRen.Presentation.Client.Services.Dialog;

namespace Shared.Tests;

public class LegalPersonAddDialogTests
{
    /// <summary>
    /// The partner dialog's Save hands the partner back as added, to be stored in the code table.
    /// </summary>
    [Fact]
    public async Task Save_in_the_partner_dialog_returns_the_partner_as_added()
    {
        using var ctx = new BunitContext();
        var (provider, service) = Open(ctx);

        var answer = service.GetLegalPersonAddDialog(new LegalPersonInfoDto { Id = "K1", Name = "Novak d.o.o.", Address = "Slovenska cesta", VatNumber = "SI87654321" });
        provider.WaitForAssertion(() => Assert.Contains("(F9)", provider.Markup));
        provider.FindAll("button").First(b => b.TextContent.Contains("(F9)")).Click();
        // WaitAsync fails the test after five seconds instead of letting it hang if the dialog
        // never closes.
        var (_, partner, added) = await answer.WaitAsync(TimeSpan.FromSeconds(5));

        Assert.True(added);
        Assert.Equal("K1", partner!.Id);
        Assert.True(partner.SaveToCodeTable);
    }

    /// <summary>
    /// An address longer than its limit keeps the partner dialog open on Save and marks the address
    /// field, not the name field.
    /// </summary>
    [Fact]
    public async Task Save_with_an_address_over_its_limit_marks_the_address()
    {
        using var ctx = new BunitContext();
        var (provider, service) = Open(ctx);

        // 101 characters is one more than the LegalPersonAddressLength of 100 that Open sets.
        var address = new string('A', 101);
        var answer = service.GetLegalPersonAddDialog(new LegalPersonInfoDto { Id = "K1", Name = "Novak d.o.o.", Address = address, VatNumber = "SI87654321" });
        provider.WaitForAssertion(() => Assert.Contains("(F9)", provider.Markup));
        provider.FindAll("button").First(b => b.TextContent.Contains("(F9)")).Click();

        // The markup shows the error's key, because the localizers here render keys.
        provider.WaitForAssertion(() => Assert.Contains("LegalPersons.AddressLengthError", provider.Markup));
        // The dialog stays open, so its answer task has not completed.
        Assert.False(answer.IsCompleted);
        // The one field marked is the one holding the address.
        Assert.Equal([address], provider.FindAll(".invalid-field").Select(f => f.GetAttribute("value")));
    }

    private static (IRenderedComponent<SDialogProvider>, PosDialogService) Open(BunitContext ctx)
    {
        // Loose mode lets components call JavaScript without each call being set up first.
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        var loc = new KeyClientLocalizer();
        var commonLoc = new KeyCommonLocalizer();
        // The same dialog service is registered for the components and handed to PosDialogService,
        // so dialogs the service opens show up in the rendered provider.
        var dialogs = new SDialogService(commonLoc, Empty.Of<IActionContainerProvider>(), Empty.Of<IHotKeyContext>());
        var mediator = Empty.Of<IMediator>();
        var mapper = new MapperConfiguration(c => c.CreateMap<LegalPersonInfoDto, LegalPersonInfoDto>()).CreateMapper();
        // The handler answers only the CommonParameters getter, with limits of 100 for name,
        // address and email and 30 for phone; every other member gets null.
        var parameters = Empty.Of<ICommonParametersLoader>((m, a) => m.Name == "get_CommonParameters"
            ? new CommonParamModel { LegalPersonNameLength = 100, LegalPersonAddressLength = 100, LegalPersonPhoneNumberLength = 30, LegalPersonEmailLength = 100 }
            : null);
        ctx.Services.AddSingleton<ClientLocalizer>(loc);
        ctx.Services.AddSingleton<CommonLocalizer>(commonLoc);
        ctx.Services.AddSingleton<ISDialogService>(dialogs);
        ctx.Services.AddSingleton(mediator);
        ctx.Services.AddSingleton(mapper);
        ctx.Services.AddSingleton(parameters);
        ctx.Services.AddSingleton(Empty.Of<IActionContainerProvider>());
        ctx.Services.AddSingleton(Empty.Of<IHotKeyContext>());
        ctx.Services.AddSingleton(Empty.Of<IPosDialogService>());
        ctx.Services.AddSingleton(Empty.Of<miteRen.Logger.Interfaces.ILogger>());
        ctx.Services.AddSingleton(Empty.Of<ICodeTableCacheService>((m, a) => m.Name switch
        {
            "get_Countries" => new List<CountryDto>(),
            "get_LegalPersonTypes" => new List<LegalPersonTypeDto>(),
            _ => null,
        }));
        // The enum localizer's indexer returns the key as the name with an empty value, marked as
        // not found.
        ctx.Services.AddSingleton(new EnumLocalizer(Empty.Of<IZenmerexStringLocalizer<CommonLocalizationLoader>>(
            (m, a) => m.Name == "get_Item" ? new LocalizedString((string)a![0]!, "", true) : null)));
        // The service shares the dialog service, localizers, mediator, mapper and parameters
        // loader set up above; its other constructor arguments are null.
        return (ctx.Render<SDialogProvider>(),
            new PosDialogService(dialogs, null!, null!, null!, loc, commonLoc, null!, mediator, mapper, parameters, null!, null!));
    }
}
