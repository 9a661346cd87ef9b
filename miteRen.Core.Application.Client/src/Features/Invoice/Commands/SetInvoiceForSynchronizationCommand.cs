using MediatR;
using miteRen.Common.Enumerations;
using miteRen.Common.Models;

namespace miteRen.Core.Application.Client.Features.Invoice.Commands
{
    /// <summary>
    /// Invoice is picked by number and year; status defaults to FullSync.
    /// </summary>
    public class SetInvoiceForSynchronizationCommand : IRequest<Result>
    {
        public int InvoiceNumber { get; set; }

        public int Year { get; set; }

        public SynchronizationStatus SynchronizationStatus { get; set; } = SynchronizationStatus.FullSync;

    }

}
