// Stand-in for the back end's customer register (LegalPersonsRpc): searches the seed's customers and
// those the client sent on invoices and delivery notes to keep (SaveToCodeTable) by VAT number, name
// or code; answers a customer's advances from the seed and the advance invoices the client sent, less
// what later invoices used of them.
using System.Text.Json.Nodes;
using Google.Protobuf;
using Grpc.Core;
using miteRen.gRPC.Protos;
using static Backend.Json;

namespace Backend.Services;

public sealed class LegalPersonsService(Store store) : LegalPersonsRpc.LegalPersonsRpcBase
{
    internal List<LegalPersonsSearchItem> Customers
    {
        get
        {
            var customers = Seed.Messages<LegalPersonsSearchItem>(store.Seed.LegalPersons);
            // The customer of each stored document marked SaveToCodeTable, the latest copy of each id
            // the seed does not hold.
            var documents = store.Read(d => d.Invoices.Concat(d.DeliveryNotes).Select(Parse).ToList())
                .Where(doc => doc["SaveToCodeTable"] is JsonValue save && save.TryGetValue<bool>(out var keep) && keep && Text(doc, "CustomerId") != "");
            foreach (var doc in documents.Reverse().DistinctBy(doc => Text(doc, "CustomerId")).Where(doc => customers.All(c => c.Id != Text(doc, "CustomerId"))))
                customers.Add(new LegalPersonsSearchItem
                {
                    Id = Text(doc, "CustomerId"),
                    Name = Text(doc, "CustomerName"),
                    Address = Text(doc, "CustomerAddress"),
                    StreetNumber = Text(doc, "CustomerStreetNumber"),
                    PostCode = Text(doc, "CustomerPost"),
                    City = Text(doc, "CustomerCity"),
                    CountryCode = Text(doc, "CustomerCountry"),
                    VatNumber = Text(doc, "CustomerVAT"),
                    RegistrationNumber = Text(doc, "CustomerRegistrationNumber"),
                    VATLiability = Int(doc, "CustomerVATLiability") == 1,
                    IBANNumber = Text(doc, "CustomerIBANNumber"),
                    PhoneNumber = Text(doc, "CustomerPhoneNumber"),
                    GSM = Text(doc, "CustomerGSM"),
                    EMail = Text(doc, "CustomerEMail"),
                });
            return customers;
        }
    }

    public override async Task SearchLegalPersonsByVAT(LegalPersonsVATRequest request, IServerStreamWriter<LegalPersonsSearchItem> responseStream, ServerCallContext context)
    {
        foreach (var customer in Customers.Where(c => (request.VAT.Length > 0 && c.VatNumber.Contains(request.VAT, StringComparison.OrdinalIgnoreCase))
            || (request.Id.Length > 0 && c.Id == request.Id)))
            await responseStream.WriteAsync(customer);
    }

    public override async Task SearchLegalPersonsByName(LegalPersonsNameRequest request, IServerStreamWriter<LegalPersonsSearchItem> responseStream, ServerCallContext context)
    {
        foreach (var customer in Customers.Where(c => request.IsCode ? c.Id == request.Name : c.Name.Contains(request.Name, StringComparison.OrdinalIgnoreCase)))
            await responseStream.WriteAsync(customer);
    }

    public override Task<LegalPersonsItem> GetBackendLegalPerson(LegalPersonIdRequest request, ServerCallContext context)
    {
        var customer = Customers.FirstOrDefault(c => c.Id == request.Id)
            ?? throw new RpcException(new Grpc.Core.Status(StatusCode.NotFound, "Customer not found."));
        // The two messages share their field names, so the customer is carried over through its JSON form.
        return Task.FromResult(new JsonParser(JsonParser.Settings.Default.WithIgnoreUnknownFields(true))
            .Parse<LegalPersonsItem>(JsonFormatter.Default.Format(customer)));
    }

    /// <summary>
    /// The seed's advances of the customer and the advance lines (item type "V" without an AdvanceId) of the
    /// invoices issued to it (retail advances, numbered by the invoice); lines that carry an AdvanceId use
    /// that advance.
    /// </summary>
    public override async Task GetAdvances(LegalPersonAdvanceRequest request, IServerStreamWriter<AdvanceItem> responseStream, ServerCallContext context)
    {
        var advances = Seed.Messages<AdvanceItem>(store.Seed.Advances
            .Where(a => a.TryGetProperty("CustomerId", out var id) && id.GetString() == request.Id).ToList());
        var lines = store.Read(d => d.Invoices.Select(Parse).ToList())
            .SelectMany(i => (i["Items"] as JsonArray ?? []).OfType<JsonObject>().Select(line => (Invoice: i, Line: line)))
            .Where(l => Text(l.Line, "Type") == "V").ToList();
        foreach (var (invoice, line) in lines.Where(l => Text(l.Invoice, "CustomerId") == request.Id && Text(l.Line, "AdvanceId") == ""))
            advances.Add(new AdvanceItem
            {
                AdvanceId = Text(line, "Id"),
                ItemCode = Text(line, "ItemCode"),
                InternalNumber = Text(invoice, "InternalInvoiceNumber"),
                Year = Int(invoice, "Year"),
                Date = Google.Protobuf.WellKnownTypes.Timestamp.FromDateTime(Date(invoice, "IssueDateTime").ToUniversalTime()),
                Recieved = Value(line),
                Available = Value(line),
            });
        foreach (var (_, line) in lines.Where(l => Text(l.Line, "AdvanceId") != ""))
            if (advances.FirstOrDefault(a => a.AdvanceId == Text(line, "AdvanceId")) is { } used)
            {
                used.Used -= Value(line);
                used.Available += Value(line);
            }
        foreach (var advance in advances)
            await responseStream.WriteAsync(advance);
    }

    private static double Value(JsonObject line) => line["Value"] is JsonValue v && v.TryGetValue<double>(out var value) ? value : 0;

    public override Task<AdvanceValidationResponse> GetAdvanceValidation(AdvanceValidationRequest request, ServerCallContext context)
    {
        var overdrawn = request.AdvanceItem.FirstOrDefault(a => a.Using > a.Available);
        return Task.FromResult(overdrawn == null
            ? new AdvanceValidationResponse { Valid = true }
            : new AdvanceValidationResponse { Valid = false, Message = $"Advance {overdrawn.InternalNumber} has only {overdrawn.Available} left." });
    }
}
