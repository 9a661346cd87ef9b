// Stand-in for the back end's customer register (LegalPersonsRpc): searches the seed's customers by
// VAT number, name or code; the stand-in holds no advance payments.
using Google.Protobuf;
using Grpc.Core;
using miteRen.gRPC.Protos;

namespace Backend.Services;

public sealed class LegalPersonsService(Store store) : LegalPersonsRpc.LegalPersonsRpcBase
{
    private List<LegalPersonsSearchItem> Customers => Seed.Messages<LegalPersonsSearchItem>(store.Seed.LegalPersons);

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

    public override Task GetAdvances(LegalPersonAdvanceRequest request, IServerStreamWriter<AdvanceItem> responseStream, ServerCallContext context)
        => Task.CompletedTask;

    public override Task<AdvanceValidationResponse> GetAdvanceValidation(AdvanceValidationRequest request, ServerCallContext context)
    {
        var overdrawn = request.AdvanceItem.FirstOrDefault(a => a.Using > a.Available);
        return Task.FromResult(overdrawn == null
            ? new AdvanceValidationResponse { Valid = true }
            : new AdvanceValidationResponse { Valid = false, Message = $"Advance {overdrawn.InternalNumber} has only {overdrawn.Available} left." });
    }
}
