// Stand-in for the back end's invoice store (Invoices): keeps the invoices the client sends, gives
// them numbers when asked, and hands them back.
using System.Text.Json.Nodes;
using Grpc.Core;
using miteRen.gRPC.Protos;

namespace Backend.Services;

public sealed class InvoicesService(Store store) : Invoices.InvoicesBase
{
    public override Task<SetInvoiceResponse> SetInvoices(SetInvoicesRequest request, ServerCallContext context)
    {
        var saved = store.Change(d => request.Invoice.Select(i => Save(d, Store.Parse(i.SerializedInvoice), request.RequestInvoiceNumber)).ToList());
        var response = new SetInvoiceResponse { Success = true };
        response.Invoices.AddRange(saved.Select(json => new Invoice { SerializedInvoice = json }));
        return Task.FromResult(response);
    }

    public override Task<Invoice> GetInvoice(GetFullInvoiceRequest request, ServerCallContext context)
    {
        var json = store.Read(d => d.Invoices.FirstOrDefault(i =>
        {
            var invoice = Store.Parse(i);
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
    /// Replaces an invoice with the same Id or adds it; a new number is the next one of its year,
    /// premise and device.
    /// </summary>
    private static string Save(StoreData data, JsonObject invoice, bool requestNumber)
    {
        var id = Text(invoice, "Id");
        data.Invoices.RemoveAll(i => Text(Store.Parse(i), "Id") == id);
        if (requestNumber && string.IsNullOrEmpty(Text(invoice, "InternalInvoiceNumber")))
        {
            var next = data.Invoices.Select(Store.Parse)
                .Where(i => Int(i, "Year") == Int(invoice, "Year")
                    && Text(i, "BusinessPremiseId") == Text(invoice, "BusinessPremiseId")
                    && Text(i, "ElectronicDeviceId") == Text(invoice, "ElectronicDeviceId"))
                .Select(i => Int(i, "InvoiceNumber"))
                .DefaultIfEmpty(0).Max() + 1;
            invoice["InvoiceNumber"] = next;
            invoice["InternalInvoiceNumber"] = next.ToString();
        }
        var json = invoice.ToJsonString();
        data.Invoices.Add(json);
        return json;
    }

    private static string Text(JsonObject o, string name) => o[name]?.GetValue<string>() ?? "";

    private static int Int(JsonObject o, string name) => o[name] is JsonValue v && v.TryGetValue<int>(out var n) ? n : 0;
}
