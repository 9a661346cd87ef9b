// Stand-in for the back end's cash register book (Register): keeps the register entries the client
// sends, numbers them per register and year, and lists them and the invoices booked on them.
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using miteRen.gRPC.Protos;
using static Backend.Json;

namespace Backend.Services;

/// <summary>
/// Register entries are kept as JSON strings in the store. GetRegisterInfo reports the signed-in
/// device's register with its highest year and, within that year, its highest number.
/// GetRegisterEntries streams entries newest date first. SetRegisterEntries gives any entry without
/// a numeric Number the highest number of its register and year plus one (numbers 3 and 7 give 8,
/// none gives 1), marks it synced and stores it through Put.
/// </summary>
public sealed class RegisterService(Store store) : Register.RegisterBase
{
    public override Task<RegisterInfoResponse> GetRegisterInfo(GetRegisterInfoRequest request, ServerCallContext context)
    {
        var device = store.DeviceOf(context) ?? throw new RpcException(new Grpc.Core.Status(StatusCode.Unauthenticated, "The device is not signed in."));
        var entries = store.Read(d => d.RegisterEntries.Select(Parse).Where(e => Text(e, "RegisterId") == device.RegisterId).ToList());
        var last = entries.OrderByDescending(e => Int(e, "Year")).ThenByDescending(Number).FirstOrDefault();
        var start = entries.Select(e => Date(e, "Date")).Where(d => d != DateTime.MinValue).DefaultIfEmpty(DateTime.UtcNow).Min();
        return Task.FromResult(new RegisterInfoResponse
        {
            RegisterId = device.RegisterId,
            RegisterCode = $"{device.BusinessPremiseID}-{device.ElectronicDeviceID}",
            RegisterLastNumber = last == null ? 0 : Number(last),
            RegisterLastYear = last == null ? DateTime.UtcNow.Year : Int(last, "Year"),
            RegisterStartDate = Timestamp.FromDateTime(DateTime.SpecifyKind(start, DateTimeKind.Utc)),
        });
    }

    public override async Task GetRegisterEntries(GetRegisterEntriesRequest request, IServerStreamWriter<RegisterEntry> responseStream, ServerCallContext context)
    {
        var entries = store.Read(d => d.RegisterEntries.Select(Parse).ToList())
            .Where(e => Text(e, "RegisterId") == request.RegisterId)
            .OrderByDescending(e => Date(e, "Date"))
            .Skip(request.Skip)
            .Take(request.Take > 0 ? request.Take : int.MaxValue);
        foreach (var entry in entries)
            await responseStream.WriteAsync(new RegisterEntry { SerializedEntry = entry.ToJsonString() });
    }

    public override Task<SetRegisterEntriesResponse> SetRegisterEntries(SetRegisterEntriesRequest request, ServerCallContext context)
    {
        var response = new SetRegisterEntriesResponse { Success = true };
        store.Change(d =>
        {
            foreach (var entry in request.Entries.Select(e => Parse(e.SerializedEntry)))
            {
                if (!int.TryParse(Text(entry, "Number"), out _))
                    entry["Number"] = (d.RegisterEntries.Select(Parse)
                        .Where(e => Text(e, "RegisterId") == Text(entry, "RegisterId") && Int(e, "Year") == Int(entry, "Year"))
                        .Select(Number).DefaultIfEmpty(0).Max() + 1).ToString();
                entry["IsSynced"] = true;
                response.Entries.Add(new RegisterEntry { SerializedEntry = Put(d.RegisterEntries, entry) });
            }
            return true;
        });
        return Task.FromResult(response);
    }

    public override async Task GetRegisterEntryInvoices(GetRegisterEntryInvociesRequest request, IServerStreamWriter<RegisterInvoice> responseStream, ServerCallContext context)
    {
        var invoices = store.Read(d => d.Invoices.Select(Parse).ToList())
            .Where(i => Text(i, "RegisterNumber") == request.EntryNumber && Int(i, "RegisterYear") == request.EntryYear);
        foreach (var invoice in invoices)
            await responseStream.WriteAsync(new RegisterInvoice { SerializedInvoice = invoice.ToJsonString() });
    }

    private static int Number(System.Text.Json.Nodes.JsonObject entry) => int.TryParse(Text(entry, "Number"), out var n) ? n : 0;
}
