/*
 * Filters and pages a delivery note list request over an authorized RPC.
 */
using MediatR;
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;

namespace miteRen.Core.Application.Client.Features.RPC.DeliveryNotes.Queries;

public class GetDeliveryNotesQuery : AuthorizedRpcBase, IRequest<Result<DeliveryNoteListModel>>
{
    /// <summary>
    /// The defaults cover the full DateTime range and take up to int.MaxValue items from the start.
    /// All string filters are empty and both flags are off.
    /// </summary>
    public DateTime DateFrom { get; set; } = DateTime.MinValue;
    public DateTime DateTo { get; set; } = DateTime.MaxValue;
    public int Skip { get; set; } = 0;
    public int Take { get; set; } = int.MaxValue;
    public string DocumentNumber { get; set; } = string.Empty;
    public string BusinessPremiseID { get; set; } = string.Empty;
    public string ElectronicDeviceID { get; set; } = string.Empty;
    public bool IgnoreCreatedBy { get; set; } = false;
    public bool ReturnOtherRegisters { get; set; } = false;
    public string SearchQuery { get; set; } = string.Empty;
    public string AccountingBookGroup { get; set; } = string.Empty;
}
