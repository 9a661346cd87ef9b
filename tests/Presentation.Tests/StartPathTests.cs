/*
 * Checks two pieces of start-up wiring, with proxies for their service dependencies.
 * PosActionRepository binds bare F10 to cash or card payment depending on HasPosTerminal, and the
 * other payment takes Ctrl+F10. RegisterMenuService offers the cash-management portrait item only
 * when the Register parameter holds a non-empty RegisterId, while the issued-invoice list is
 * offered in every case tested.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Enumerations;
using miteRen.Common.Enumerations.Shortcut;
using miteRen.Common.Interfaces;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Common;
using miteRen.Core.Application.Client.Services.PosTerminal;
using miteRen.Presentation.Client.Services;
using miteRen.Presentation.Client.Services.Actions;

namespace Presentation.Tests;

/// <summary>Pieces the start path joins: the shortcut table, the register menu.</summary>
public class StartPathTests
{
    [Theory]
    [InlineData(true, ModCode.Ctrl, ModCode.None)]
    [InlineData(false, ModCode.None, ModCode.Ctrl)]
    public async Task BareF10GoesToThePaymentTheTillHasHardwareFor(bool hasTerminal, ModCode cash, ModCode card)
    {
        // Only HasPosTerminal is answered; every other member returns null.
        var terminal = Proxy<IPosTerminalService>.Create((m, _) => m.Name == nameof(IPosTerminalService.HasPosTerminal) ? Task.FromResult(hasTerminal) : null);
        var repository = new PosActionRepository(new KeyCommonLocalizer(), terminal);

        // InitializeAsync asks the terminal service, so the shortcuts are read only after it has
        // run.
        await repository.InitializeAsync();

        Assert.Equal(Key.F10, repository.GetActionById(PosActionId.PayCash).Shortcut.Key);
        Assert.Equal(cash, repository.GetActionById(PosActionId.PayCash).Shortcut.Modifier);
        Assert.Equal(card, repository.GetActionById(PosActionId.PayCard).Shortcut.Modifier);
    }

    [Theory]
    [InlineData(null, false)]
    [InlineData("", false)]
    [InlineData("REG-1", true)]
    public void PortraitMenuOffersCashManagementOnlyForABoundRegister(string? registerId, bool offered)
    {
        // A null registerId gives a null Register, while an empty string gives a RegisterInfoDto
        // with an empty id. Both must count as no bound register.
        var parameters = Proxy<ICommonParametersLoader>.Create((m, _) => m.Name switch
        {
            "get_CommonParameters" => new CommonParamModel(),
            "get_Register" => registerId is null ? null : new RegisterInfoDto { RegisterId = registerId },
            _ => null
        });
        var items = new RegisterMenuService(new KeyClientLocalizer(), parameters).GetPortraitMenuItems();

        Assert.Equal(offered, items.Any(i => i.PortraitState == RegisterPortraitState.RegisterCashManagement));
        Assert.Contains(items, i => i.PortraitState == RegisterPortraitState.IssuedInvoicesList);
    }
}
