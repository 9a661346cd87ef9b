using System.Reflection;
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.RenderTree;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Common.Enumerations;
using miteRen.Common.UI.Shared.Components;
using miteRen.Common.UI.Shared.Components.Controls;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Presentation.Client.Model.Register.DeliveryNote;
using miteRen.Presentation.Client.Services.Dialog;
using miteRen.Presentation.Client.Shared.Components.Register.DeliveryNote;

namespace Presentation.Tests;

/// <summary>A delivery note from the register, with a line of an item taken from a batch.</summary>
[Collection(nameof(ProgramStartTests))]
public class DeliveryNoteIssueTests
{
    [Fact]
    public async Task ANewDeliveryNoteWithABatchLineIsIssuedAndStored()
    {
        var (scope, db, _) = await RegisterSaleTests.StartRegister(certificate: false);
        // The register's delivery note: a new draft, the item with the batch its dialog gave, then the issue.
        var note = ActivatorUtilities.CreateInstance<RegisterDeliveryNoteViewModel>(scope.ServiceProvider);
        await note.InitializeNewDocument(false);
        var draftId = note.Document.Id;
        await note.AddDeliveryNoteItem(new ItemDto { Id = "2001", Name = "Sendvič", Price = 4.2m, PriceWithoutVAT = 3.44m, VATRateId = "S", Type = "B",
            BatchNumberMode = BatchNumberMode.Validated, BatchNumber = "L2026-12" });
        await note.FinishDeliveryNote();

        await using var check = await db.CreateDbContextAsync();
        var stored = await check.DeliveryNotes.SingleAsync(d => d.Id == draftId);
        Assert.Equal(DocumentStatus.Completed, stored.DocumentStatus);
        Assert.Equal(1, stored.DeliveryNoteNumber);
        Assert.Equal("L2026-12", Assert.Single(await check.DeliveryNoteItems.Where(i => i.DeliveryNoteId == draftId).ToListAsync()).BatchNumber);
    }

    /// <summary>A cost unit picked through the analytics tab's search dialog is stored on the draft.</summary>
    [Fact]
    public async Task ACostUnitPickedThroughTheSearchDialogIsStored()
    {
        var (scope, db, _) = await RegisterSaleTests.StartRegister(certificate: false);
        var note = ActivatorUtilities.CreateInstance<RegisterDeliveryNoteViewModel>(scope.ServiceProvider);
        await note.InitializeNewDocument(false);
        // The tab as the renderer gives it its services; the search dialog answers with cost unit "CU1".
        var analytics = new DeliveryNoteAnalytics { ViewModel = note };
        var inject = (string name, object value) => typeof(DeliveryNoteAnalytics).GetProperty(name, BindingFlags.NonPublic | BindingFlags.Instance)!.SetValue(analytics, value);
        inject("Mediator", scope.ServiceProvider.GetRequiredService<IMediator>());
        inject("PosDialogService", Empty.Of<IPosDialogService>((m, _) => m.Name == nameof(IPosDialogService.GetCodeTableDialog)
            ? Task.FromResult<(bool, CostUnitDto?)>((true, new CostUnitDto { Id = "CU1" })) : null));
        await (Task)typeof(DeliveryNoteAnalytics).GetMethod("OnCostUnitSearch", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(analytics, null)!;

        await using var check = await db.CreateDbContextAsync();
        Assert.Equal("CU1", (await check.DeliveryNotes.SingleAsync(d => d.Id == note.Document.Id)).CostUnit);
    }
    /// <summary>"New delivery note" from the sale screen while the only draft holds a line: an empty note is
    /// started and the filled draft stays as it was.</summary>
    [Fact]
    public async Task ANewDeliveryNoteBesideAFilledDraftStartsEmptyAndKeepsTheDraft()
    {
        var (scope, db, _) = await RegisterSaleTests.StartRegister(certificate: false);
        var note = ActivatorUtilities.CreateInstance<RegisterDeliveryNoteViewModel>(scope.ServiceProvider);
        await note.InitializeNewDocument(false);
        var filledId = note.Document.Id;
        await note.AddDeliveryNoteItem(new ItemDto { Id = "1001", Name = "Kava", Price = 1.8m, PriceWithoutVAT = 1.48m, VATRateId = "S", Type = "B" });

        await note.OnInitializeDocument(emptyDraft: true);

        Assert.NotEqual(filledId, note.Document.Id);
        Assert.Empty(note.Document.Items);
        await using var check = await db.CreateDbContextAsync();
        Assert.Equal(DocumentStatus.Draft, (await check.DeliveryNotes.SingleAsync(d => d.Id == filledId)).DocumentStatus);
        Assert.Single(await check.DeliveryNoteItems.Where(i => i.DeliveryNoteId == filledId).ToListAsync());
    }

    /// <summary>With a domestic (Slovenian, EU) payer, the head's transaction type takes the type chosen, without
    /// the intra-community switch that an EU payer from abroad is offered (every prompt answered yes).</summary>
    [Fact]
    public async Task ADomesticEuPayerKeepsTheChosenTransactionType()
    {
        var (scope, _, _) = await RegisterSaleTests.StartRegister(certificate: false);
        var note = ActivatorUtilities.CreateInstance<RegisterDeliveryNoteViewModel>(scope.ServiceProvider);
        await note.InitializeNewDocument(false);
        note.Document.LegalPerson = new LegalPersonDto { Id = "K1", Name = "Novak d.o.o.", CountryCode = "SI", VATLiability = VATLiability.Yes,
            Country = new CountryDto { Code = "SI", Abbreviation = "SI", EU = true } };
        var changeType = YesToAllHead(scope, note);

        await changeType(TransactionType.Untaxed);

        Assert.Equal(TransactionType.Untaxed, note.Document.TransactionType);
    }

    /// <summary>A line moved from Untaxed to Article 76a and back to Taxed (all its lines each time) gets its
    /// own VAT rate back, not the zero it carried while untaxed.</summary>
    [Fact]
    public async Task ALineMovedBetweenUntaxedTypesGetsItsVatBackOnTaxed()
    {
        var (scope, _, _) = await RegisterSaleTests.StartRegister(certificate: false);
        var note = ActivatorUtilities.CreateInstance<RegisterDeliveryNoteViewModel>(scope.ServiceProvider);
        await note.InitializeNewDocument(false);
        await note.AddDeliveryNoteItem(new ItemDto { Id = "1001", Name = "Kava", Price = 1.8m, PriceWithoutVAT = 1.48m, VATRateId = "S", Type = "B" });
        var (rateId, rate) = (note.Document.Items[0].VATRateId, note.Document.Items[0].VATRate);
        var changeType = YesToAllHead(scope, note);

        foreach (var type in new[] { TransactionType.Untaxed, TransactionType.Article76a, TransactionType.Taxed })
            await changeType(type);

        Assert.NotEqual(0, rate);
        Assert.Equal((rateId, rate), (note.Document.Items[0].VATRateId, note.Document.Items[0].VATRate));
    }

    /// <summary>In the extended head (DeliveryNoteHeadMode 1), as staff change it: the consignation switch sets and
    /// saves the flag, a new date is saved and moves the due date to it plus the payment days, and new payment days
    /// move the due date to the date plus them.</summary>
    [Fact]
    public async Task TheExtendedHeadSavesItsChanges()
    {
        var (scope, db, _) = await RegisterSaleTests.StartRegister(certificate: false, codeTableRows: rows =>
            rows.Parameter!.Add(new miteRen.Core.Domain.Client.Entities.Parameter { Id = "dn1", Name = "DeliveryNoteHeadMode", Value = "1" }));
        var note = ActivatorUtilities.CreateInstance<RegisterDeliveryNoteViewModel>(scope.ServiceProvider);
        await note.InitializeNewDocument(false);
        Assert.Equal(1, note.ParameterLoader.CommonParameters.DeliveryNoteHeadMode);
        var head = Head(scope, note);
        var date = note.Document.DeliveryNoteDate.Date.AddDays(3);

        await ValueChanged<SSmallSwitch<bool>, bool>(head)(true);
        await ValueChanged<SLabelDatePicker<DateTime>, DateTime>(head)(date);

        Assert.Equal(date.AddDays(note.Document.PaymentInDays), note.Document.PaymentDate);
        await using (var check = await db.CreateDbContextAsync())
        {
            var stored = await check.DeliveryNotes.SingleAsync(d => d.Id == note.Document.Id);
            Assert.Equal((true, date), (stored.Consignation, stored.DeliveryNoteDate));
        }
        await ValueChanged<SLabelNumericTextBox<int>, int>(head)(14);
        Assert.Equal(date.AddDays(14), note.Document.PaymentDate);
    }

    /// <summary>The note's head as the renderer gives it its services, every prompt answered yes; returns its
    /// transaction type change.</summary>
    private static Func<TransactionType, Task> YesToAllHead(IServiceScope scope, RegisterDeliveryNoteViewModel note)
    {
        var dialogs = scope.ServiceProvider.GetRequiredService<ISDialogService>();
        dialogs.OnDialogInstanceAdded += dialog => dialog.Dismiss(SDialogResult.Ok(true, new SDialogButton { ButtonId = SDialogButtonId.btnYes }));
        var head = Head(scope, note);
        return type => (Task)typeof(DeliveryNoteHead).GetMethod("OnTransactionTypeChanged", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(head, [type])!;
    }

    /// <summary>The note's head as the renderer gives it its services.</summary>
    private static DeliveryNoteHead Head(IServiceScope scope, RegisterDeliveryNoteViewModel note)
    {
        var head = new DeliveryNoteHead { DeliveryNoteViewModel = note };
        foreach (var (name, type) in new[] { ("DialogService", typeof(ISDialogService)), ("Mediator", typeof(IMediator)),
            ("Loc", typeof(GeneratedLocalization.miteRen.Infrastructure.Client.ClientLocalizer)), ("CommonLoc", typeof(GeneratedLocalization.miteRen.Common.Localization.CommonLocalizer)) })
            typeof(DeliveryNoteHead).GetProperty(name, BindingFlags.NonPublic | BindingFlags.Instance)!.SetValue(head, scope.ServiceProvider.GetRequiredService(type));
        return head;
    }

    /// <summary>The ValueChanged that the head's render tree gives its one TComponent, called as the renderer calls
    /// it on the user's change, less the head's re-render (the head is not attached to a renderer); none does nothing.</summary>
    private static Func<T, Task> ValueChanged<TComponent, T>(DeliveryNoteHead head)
    {
        var tree = new RenderTreeBuilder();
        typeof(DeliveryNoteHead).GetMethod("BuildRenderTree", BindingFlags.NonPublic | BindingFlags.Instance)!.Invoke(head, [tree]);
        var frames = tree.GetFrames().Array;
        var at = Array.FindIndex(frames, f => f.FrameType == RenderTreeFrameType.Component && f.ComponentType == typeof(TComponent));
        var callback = frames.Skip(at + 1).Take(frames[at].ComponentSubtreeLength - 1)
            .Where(f => f.FrameType == RenderTreeFrameType.Attribute && f.AttributeName == "ValueChanged").Select(f => (EventCallback<T>)f.AttributeValue).SingleOrDefault();
        var handler = (MulticastDelegate?)typeof(EventCallback<T>).GetField("Delegate", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(callback);
        return value => new EventCallback<T>(null, handler).InvokeAsync(value);
    }
}
