// Stand-in for the back end's delivery notes (DeliveryNotes): keeps the notes the client sends,
// numbers them when asked, lists them, and lets one device at a time edit a note.
using Grpc.Core;
using miteRen.gRPC.Protos;
using static Backend.Json;

namespace Backend.Services;

public sealed class DeliveryNotesService(Store store) : DeliveryNotes.DeliveryNotesBase
{
    public override Task<SetDeliveryNoteResponse> SetDeliveryNotes(SetDeliveryNoteRequest request, ServerCallContext context)
    {
        var response = new SetDeliveryNoteResponse { Success = true };
        store.Change(d =>
        {
            foreach (var note in request.DeliveryNotes.Select(n => Parse(n.SerializedDeliveryNote)))
            {
                if (request.RequestDeliveryNoteNumber && string.IsNullOrEmpty(Text(note, "DeliveryNoteBackendNumber")))
                {
                    var next = d.DeliveryNotes.Select(Parse).Where(n => Int(n, "Year") == Int(note, "Year"))
                        .Select(n => Int(n, "DeliveryNoteNumber")).DefaultIfEmpty(0).Max() + 1;
                    note["DeliveryNoteNumber"] = next;
                    note["DeliveryNoteBackendNumber"] = next.ToString();
                }
                response.DeliveryNotes.Add(new DeliveryNote { SerializedDeliveryNote = Put(d.DeliveryNotes, note) });
            }
            return true;
        });
        return Task.FromResult(response);
    }

    public override Task<SetDeliveryNoteResponse> SetPrintCopyDeliveryNotes(SetDeliveryNoteRequest request, ServerCallContext context)
    {
        var response = new SetDeliveryNoteResponse { Success = true };
        store.Change(d =>
        {
            foreach (var update in request.DeliveryNotes)
            {
                if (Merge(d.DeliveryNotes, Parse(update.SerializedDeliveryNote), "DeliveryNoteId"))
                    response.DeliveryNotes.Add(update);
                else
                    (response.Success, response.ErrorMessage) = (false, "A delivery note to update was not found.");
            }
            return true;
        });
        return Task.FromResult(response);
    }

    public override Task<GetDeliveryNoteResponse> GetDeliveryNoteHeads(GetDeliveryNoteHeadRequest request, ServerCallContext context)
        => Task.FromResult(List(request.DateFrom, request.DateTo, request.DocumentNumber, request.SearchQuery, request.AccountingBookGroup,
            request.Skip, request.HasTake ? request.Take : int.MaxValue));

    public override Task<GetDeliveryNoteResponse> GetDeliveryNotes(GetDeliveryNoteRequest request, ServerCallContext context)
        => Task.FromResult(List(request.DateFrom, request.DateTo, request.DocumentNumber, request.SearchQuery, "",
            request.Skip, request.HasTake ? request.Take : int.MaxValue));

    public override Task<GetSpecificDeliveryNoteResponse> GetDeliveryNote(GetSpecificDeliveryNoteRequest request, ServerCallContext context)
    {
        var json = store.Read(d => d.DeliveryNotes.FirstOrDefault(n =>
        {
            var note = Parse(n);
            return Text(note, "DeliveryNoteBackendNumber") == request.DocumentNumber && Int(note, "Year") == request.DocumentYear
                && (string.IsNullOrEmpty(request.AccountingBookGroup) || Text(note, "AccountingBookGroupId") == request.AccountingBookGroup);
        }));
        return json == null
            ? throw new RpcException(new Grpc.Core.Status(StatusCode.NotFound, "Delivery note not found."))
            : Task.FromResult(new GetSpecificDeliveryNoteResponse { DeliveryNote = new DeliveryNote { SerializedDeliveryNote = json } });
    }

    public override Task<SetDeliveryNoteEditingResponse> SetDeliveryNoteEditing(SetDeliveryNoteEditingRequest request, ServerCallContext context)
    {
        var key = $"{request.BackendId}/{request.Year}";
        var device = store.RegistrationOf(context)?.ApiKey ?? "";
        var response = store.Change(d =>
        {
            if (!request.Editing)
                d.DeliveryNoteEditors.Remove(key);
            else if (d.DeliveryNoteEditors.TryGetValue(key, out var editor) && editor != device && !request.Force)
                return new SetDeliveryNoteEditingResponse { Success = false, ErrorMessage = "The delivery note is being edited on another device." };
            else
                d.DeliveryNoteEditors[key] = device;
            return new SetDeliveryNoteEditingResponse { Success = true };
        });
        return Task.FromResult(response);
    }

    /// <summary>Notes issued in the date range, matching number, search text and book group; newest first, with the total before paging.</summary>
    private GetDeliveryNoteResponse List(Google.Protobuf.WellKnownTypes.Timestamp? dateFrom, Google.Protobuf.WellKnownTypes.Timestamp? dateTo,
        string number, string search, string bookGroup, int skip, int take)
    {
        var from = dateFrom?.ToDateTime() ?? DateTime.MinValue;
        var to = dateTo?.ToDateTime() ?? DateTime.MaxValue;
        var found = store.Read(d => d.DeliveryNotes.Select(Parse).ToList())
            .Where(n => Date(n, "DeliveryNoteDate") >= from && Date(n, "DeliveryNoteDate") <= to)
            .Where(n => string.IsNullOrEmpty(number) || Text(n, "DeliveryNoteBackendNumber") == number)
            .Where(n => string.IsNullOrEmpty(bookGroup) || Text(n, "AccountingBookGroupId") == bookGroup)
            .Where(n => string.IsNullOrEmpty(search)
                || Text(n, "CustomerName").Contains(search, StringComparison.OrdinalIgnoreCase)
                || Text(n, "DeliveryNoteBackendNumber").Contains(search, StringComparison.OrdinalIgnoreCase))
            .OrderByDescending(n => Date(n, "DeliveryNoteDate"))
            .ToList();
        var response = new GetDeliveryNoteResponse { Total = found.Count };
        response.DeliveryNotes.AddRange(found.Skip(skip).Take(take).Select(n => new DeliveryNote { SerializedDeliveryNote = n.ToJsonString() }));
        return response;
    }
}
