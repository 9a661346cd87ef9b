/*
 * Request message naming a draft delivery note by Id, with a DiscardAll flag defaulting to false,
 * answered by a Result<bool>.
 */
using miteRen.Common.Models;
using MediatR;
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Features.DeliveryNote.Services;

namespace miteRen.Core.Application.Client.Features.DeliveryNote.Commands
{
    public class DiscardDraftDeliveryNoteCommand : IRequest<Result<bool>>
    {
        public string Id { get; set; } = string.Empty;

        public bool DiscardAll { get; set; } = false;
    }
}
