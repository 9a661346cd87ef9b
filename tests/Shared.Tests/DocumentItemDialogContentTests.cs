/*
 * Checks that changing an untaxed, written-off delivery note line to Article76a in its item dialog
 * leaves the saved original VAT rate id, rate and amount unchanged. The dialog is never rendered:
 * reflection sets its non-public ItemToEdit and DocumentCalculationService properties and calls
 * its private change handler directly.
 */
using System.Reflection;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.Enumerations;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Presentation.Client.Shared.Components.Register;

namespace Shared.Tests;

public class DocumentItemDialogContentTests
{
    /// <summary>A delivery note line already untaxed and written off in its dialog keeps the VAT saved when it left Sale.</summary>
    [Fact]
    public async Task An_untaxed_line_written_off_keeps_its_saved_vat()
    {
        var line = new DeliveryNoteItemDto { TransactionType = TransactionType.Untaxed, VATRateId = "N", VATRate = 0, VATAmount = 0,
            OriginalVATRateId = "R2", OriginalVATRate = 9.5m, OriginalVATAmount = 0.16m };
        var dialog = new DocumentItemDialogContent<DeliveryNoteItemDto, DeliveryNoteItemDto>();
        var flags = BindingFlags.NonPublic | BindingFlags.Instance;
        dialog.GetType().GetProperty("ItemToEdit", flags)!.SetValue(dialog, line);
        dialog.GetType().GetProperty("DocumentCalculationService", flags)!.SetValue(dialog, Empty.Of<IDocumentCalculationService<DeliveryNoteItemDto>>());

        // The private handler returns a Task, which is awaited so that the assertion sees its
        // completed effect on the line.
        await (Task)dialog.GetType().GetMethod("OnTransactionTypeChanged", flags)!.Invoke(dialog, [TransactionType.Article76a])!;

        Assert.Equal(("R2", (decimal?)9.5m, (decimal?)0.16m), (line.OriginalVATRateId, line.OriginalVATRate, line.OriginalVATAmount));
    }
}
