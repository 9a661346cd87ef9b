/*
 * Sends print-copy commands through MediatR for invoices and delivery notes. GetPrintCopyNumber
 * returns the number the next printed copy of an invoice would carry, and AddPrintCopy records a
 * printed copy together with its reason. Failed results turn into 0 or false rather than
 * exceptions.
 */
using miteRen.Common.DTOs.Document;
using miteRen.Common.Enumerations;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Invoice.Commands;
using miteRen.Core.Application.Client.Services;
using MediatR;

namespace miteRen.Presentation.Client.Services;

public class PosPrintCopyProxy : IPosPrintCopyProxy
{
    public PosPrintCopyProxy(IMediator mediator)
    {
        Mediator = mediator;
    }

    private IMediator Mediator { get; set; }

    public async Task<int> GetPrintCopyNumber(string invoiceId)
    {
        var command = new GetInvoicePrintCopyCounterCommand {Id = invoiceId};
        var result = await Mediator.Send(command);
        // A counter of 2 returns 3; a failed result or a null counter returns 0.
        return result is {Succeeded: true, Data: not null, } && result.Data.HasValue ? result.Data.Value+1 : 0;
    }

    public async Task<bool> AddPrintCopy(string documentId, DocumentType documentType, string printReason = "")
    {
        // Only invoices and delivery notes send a command; any other document type skips both
        // branches and returns true.
        if (documentType == DocumentType.Invoice)
        {
            var command = new AddInvoicePrintCopyCommand
                {Id = documentId, Description = printReason};
            var result = await Mediator.Send(command);
            {
                // A failed result or one without Data ends the method with false.
                if (result is not { Succeeded: true, Data: not null, })
                {
                    return false;
                }
            }
        }else if (documentType == DocumentType.DeliveryNote)
        {
            var command = new Core.Application.Client.Features.DeliveryNote.Commands.AddDeliveryNotePrintCopyCommand
                {Id = documentId, Description = printReason};
            var result = await Mediator.Send(command);
            {
                if (result is not { Succeeded: true, Data: not null, })
                {
                    return false;
                }
            }
        }

        // Reached after a successful command, or when the document type has no print-copy command.
        return true;
    }
}
