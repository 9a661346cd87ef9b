// Stand-in for the back end's invoice store (Invoices): keeps the invoices the client sends, gives
// them numbers when asked, marks the delivery notes their lines were copied from invoiced, applies
// the client's later updates (void, fiscalization, register, payments, print copies, corrections)
// and lists them back; offers the seed's proforma invoices and the open delivery notes to copy from.
// Only for a device signed in with its key (the device comes from the key, as in RegisterService);
// a call without one is refused.
using System.Text.Json.Nodes;
using Grpc.Core;
using static Backend.Json;
using miteRen.gRPC.Protos;

namespace Backend.Services;

public sealed class InvoicesService(Store store) : Invoices.InvoicesBase
{
    public override Task<SetInvoiceResponse> SetInvoices(SetInvoicesRequest request, ServerCallContext context)
    {
        Device(context);
        var saved = store.Change(d => request.Invoice.Select(i => Save(d, Json.Parse(i.SerializedInvoice), request.RequestInvoiceNumber)).ToList());
        var response = new SetInvoiceResponse { Success = true };
        response.Invoices.AddRange(saved.Select(json => new Invoice { SerializedInvoice = json }));
        return Task.FromResult(response);
    }

    public override Task<SetInvoiceResponse> SetVoidInvoices(SetVoidInvoicesRequest request, ServerCallContext context) => Update(request.Invoice, context);

    public override Task<SetInvoiceResponse> SetFiscalizationInvoices(SetFiscalizationInvoicesRequest request, ServerCallContext context) => Update(request.Invoice, context);

    public override Task<SetInvoiceResponse> SetRegisterInvoices(SetRegisterInvoicesRequest request, ServerCallContext context) => Update(request.Invoice, context);

    public override Task<SetInvoiceResponse> SetPaymentInvoices(SetInvoicesRequest request, ServerCallContext context) => Update(request.Invoice, context);

    public override Task<SetInvoiceResponse> SetPrintCopyInvoices(SetInvoicesRequest request, ServerCallContext context) => Update(request.Invoice, context);

    public override Task<SetInvoiceResponse> SetTechicalCorrection(SetInvoicesRequest request, ServerCallContext context) => Update(request.Invoice, context);

    /// <summary>The looked-up invoices whose stored copy has an empty EOR or ZOI.</summary>
    public override async Task GetMissingFiscalizationInvoices(GetMissingFiscalizationInvoicesRequest request, IServerStreamWriter<InvoiceFiscalizationLookup> responseStream, ServerCallContext context)
    {
        Device(context);
        var stored = store.Read(d => d.Invoices.Select(Json.Parse).ToList());
        foreach (var lookup in request.Invoices.Where(l => stored.Any(i => Text(i, "Id") == l.Id && (Text(i, "EOR") == "" || Text(i, "ZOI") == ""))))
            await responseStream.WriteAsync(lookup);
    }

    public override Task GetInvoices(GetInvoiceRequest request, IServerStreamWriter<Invoice> responseStream, ServerCallContext context) => List(request, responseStream, context);

    public override Task SearchInvoices(GetInvoiceRequest request, IServerStreamWriter<Invoice> responseStream, ServerCallContext context) => List(request, responseStream, context);

    public override async Task GetInvoicesInfo(GetInvoicesInfoRequest request, IServerStreamWriter<InvoiceInfo> responseStream, ServerCallContext context)
    {
        Device(context);
        var from = request.DateFrom?.ToDateTime() ?? DateTime.MinValue;
        foreach (var invoice in store.Read(d => d.Invoices.Select(Json.Parse).ToList()).Where(i => Date(i, "IssueDateTime") >= from))
            await responseStream.WriteAsync(new InvoiceInfo
            {
                InvoiceNumber = Int(invoice, "InvoiceNumber"),
                Year = Int(invoice, "Year"),
                PaymentCount = (invoice["Payments"] as JsonArray)?.Count ?? 0,
            });
    }

    public override Task<Invoice> GetInvoice(GetFullInvoiceRequest request, ServerCallContext context)
    {
        Device(context);
        var json = store.Read(d => d.Invoices.FirstOrDefault(i =>
        {
            var invoice = Json.Parse(i);
            return Int(invoice, "Year") == request.Year
                && Text(invoice, "BusinessPremiseId") == request.BusinessPremise
                && Text(invoice, "ElectronicDeviceId") == request.ElectronicDevice
                && (Text(invoice, "InternalInvoiceNumber") == request.Number || Int(invoice, "InvoiceNumber") == request.FursNumber);
        }));
        return json == null
            ? throw new RpcException(new Grpc.Core.Status(StatusCode.NotFound, "Invoice not found."))
            : Task.FromResult(new Invoice { SerializedInvoice = json });
    }

    /// <summary>
    /// Documents to copy lines from, of the asked type: the stored delivery notes not yet invoiced for
    /// DeliveryNote (3), the seed's proforma invoices for ProformaInvoice (1), none for the other
    /// types; of the customer when one is given, newest first.
    /// </summary>
    public override async Task GetItemCopyDocuments(GetItemCopyDocumentsRequest request, IServerStreamWriter<ItemCopyDocument> responseStream, ServerCallContext context)
    {
        Device(context);
        foreach (var document in CopyDocuments(request.DocumentType)
            .Where(c => !request.HasLegalPersonId || request.LegalPersonId == "" || Text(c.Document, "CustomerId") == request.LegalPersonId)
            .OrderByDescending(c => Date(c.Document, c.DateField)))
            await responseStream.WriteAsync(new ItemCopyDocument { SerializedDocument = new JsonObject
            {
                ["DocumentType"] = request.DocumentType,
                ["DocumentYear"] = Int(document.Document, "Year"),
                ["DocumentDate"] = Date(document.Document, document.DateField),
                ["DocumentNumber"] = Int(document.Document, document.NumberField).ToString(),
                ["DocumentCustomerName"] = Text(document.Document, "CustomerName"),
                ["DocumentCustomerAddress"] = Text(document.Document, "CustomerAddress"),
                ["DocumentCustomerVAT"] = Text(document.Document, "CustomerVAT"),
                ["DocumentCustomerId"] = Text(document.Document, "CustomerId"),
                ["DocumentValue"] = document.Document["TotalPayment"]?.DeepClone() ?? 0,
            }.ToJsonString() });
    }

    /// <summary>
    /// The lines of the stored document the request names by type, number and year.
    /// </summary>
    public override async Task GetItemCopyDocumentItems(GetItemCopyDocumentItemsRequest request, IServerStreamWriter<ItemCopyDocumentItem> responseStream, ServerCallContext context)
    {
        Device(context);
        var asked = Json.Parse(request.Document);
        var document = CopyDocuments(Int(asked, "DocumentType")).FirstOrDefault(c =>
            Int(c.Document, c.NumberField).ToString() == Text(asked, "DocumentNumber") && Int(c.Document, "Year") == Int(asked, "DocumentYear"));
        if (document.Document == null)
            throw new RpcException(new Grpc.Core.Status(StatusCode.NotFound, "Document not found."));
        foreach (var item in (document.Document["Items"] as JsonArray ?? []).OfType<JsonObject>())
            await responseStream.WriteAsync(new ItemCopyDocumentItem { SerializedDocumentItem = item.ToJsonString() });
    }

    private List<(JsonObject Document, string NumberField, string DateField)> CopyDocuments(int documentType) => documentType switch
    {
        1 => store.Seed.ProformaInvoices.Select(p => (Json.Parse(p.GetRawText()), "InvoiceNumber", "IssueDateTime")).ToList(),
        3 => store.Read(d => d.DeliveryNotes.Select(n => (Json.Parse(n), "DeliveryNoteNumber", "DeliveryNoteDate"))
            .Where(n => n.Item1["Invoiced"] is not JsonValue v || !v.TryGetValue<bool>(out var invoiced) || !invoiced).ToList()),
        _ => [],
    };

    /// <summary>
    /// Invoices of the asking premise and device (or of all, with ReturnOtherRegisters), issued in the
    /// date range and matching the number or search text, newest first.
    /// </summary>
    private async Task List(GetInvoiceRequest request, IServerStreamWriter<Invoice> responseStream, ServerCallContext context)
    {
        Device(context);
        var from = request.DateFrom?.ToDateTime() ?? DateTime.MinValue;
        var to = request.DateTo?.ToDateTime() ?? DateTime.MaxValue;
        var found = store.Read(d => d.Invoices.Select(Json.Parse).ToList())
            .Where(i => request.ReturnOtherRegisters
                || ((!request.HasBusinessPremise || Text(i, "BusinessPremiseId") == request.BusinessPremise)
                    && (!request.HasElectronicDevice || Text(i, "ElectronicDeviceId") == request.ElectronicDevice)))
            .Where(i => Date(i, "IssueDateTime") >= from && Date(i, "IssueDateTime") <= to)
            .Where(i => string.IsNullOrEmpty(request.FursNumber)
                || Text(i, "InternalInvoiceNumber") == request.FursNumber || Int(i, "InvoiceNumber").ToString() == request.FursNumber)
            .Where(i => string.IsNullOrEmpty(request.SearchQuery)
                || Text(i, "CustomerName").Contains(request.SearchQuery, StringComparison.OrdinalIgnoreCase)
                || Text(i, "InternalInvoiceNumber").Contains(request.SearchQuery, StringComparison.OrdinalIgnoreCase))
            .OrderByDescending(i => Date(i, "IssueDateTime"))
            .Skip(request.Skip)
            .Take(request.HasTake ? request.Take : int.MaxValue);
        foreach (var invoice in found)
            await responseStream.WriteAsync(new Invoice { SerializedInvoice = invoice.ToJsonString() });
    }

    /// <summary>
    /// Writes each update's fields into the stored invoice it names (InvoiceId, else Id) and answers
    /// with the updates it could apply.
    /// </summary>
    private Task<SetInvoiceResponse> Update(IEnumerable<Invoice> updates, ServerCallContext context)
    {
        Device(context);
        var response = new SetInvoiceResponse { Success = true };
        store.Change(d =>
        {
            foreach (var update in updates)
            {
                if (!Json.Merge(d.Invoices, Json.Parse(update.SerializedInvoice), "InvoiceId"))
                {
                    response.Success = false;
                    response.ErrorMessage = "An invoice to update was not found.";
                    continue;
                }
                response.Invoices.Add(update);
            }
            return true;
        });
        return Task.FromResult(response);
    }

    /// <summary>The device whose key the call carries; a call without one is refused.</summary>
    private SeedDevice Device(ServerCallContext context) =>
        store.DeviceOf(context) ?? throw new RpcException(new Grpc.Core.Status(StatusCode.Unauthenticated, "The device is not signed in."));

    /// <summary>
    /// Replaces an invoice with the same Id or adds it; a new number is the next one of its year,
    /// premise and device. The delivery notes its lines were copied from (type 3, number, year) are
    /// marked invoiced.
    /// </summary>
    private static string Save(StoreData data, JsonObject invoice, bool requestNumber)
    {
        if (requestNumber && string.IsNullOrEmpty(Text(invoice, "InternalInvoiceNumber")))
        {
            var next = data.Invoices.Select(Json.Parse)
                .Where(i => Int(i, "Year") == Int(invoice, "Year")
                    && Text(i, "BusinessPremiseId") == Text(invoice, "BusinessPremiseId")
                    && Text(i, "ElectronicDeviceId") == Text(invoice, "ElectronicDeviceId"))
                .Select(i => Int(i, "InvoiceNumber"))
                .DefaultIfEmpty(0).Max() + 1;
            invoice["InvoiceNumber"] = next;
            invoice["InternalInvoiceNumber"] = next.ToString();
        }
        foreach (var line in (invoice["Items"] as JsonArray ?? []).OfType<JsonObject>().Where(l => Int(l, "ConnectedDocumentType") == 3))
            for (var i = 0; i < data.DeliveryNotes.Count; i++)
                if (Json.Parse(data.DeliveryNotes[i]) is var note && Int(note, "DeliveryNoteNumber").ToString() == Text(line, "ConnectedDocumentNumber")
                    && Int(note, "Year") == Int(line, "ConnectedDocumentYear"))
                {
                    note["Invoiced"] = true;
                    data.DeliveryNotes[i] = note.ToJsonString();
                }
        return Json.Put(data.Invoices, invoice);
    }
}
