/*
 * Marks a delivery note, found by backend id and year, as being edited or not over an authorized
 * RPC. By default editing is on and force is off.
 */
using MediatR;
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;

namespace miteRen.Core.Application.Client.Features.RPC.DeliveryNotes.Commands;

public class SetDeliveryNoteEditingCommand : AuthorizedRpcBase, IRequest<Result>
{
    public string BackendId { get; set; } = string.Empty;
    public int Year { get; set; }
    public bool Editing { get; set; } = true;
    public bool Force { get; set; } = false;
}
