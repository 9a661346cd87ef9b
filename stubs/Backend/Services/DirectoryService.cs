// Stand-in for the public business registers the back end looks companies up in
// (BusinessDirectoryRpc, VpiRpc): searches the seed's register entries.
using Google.Protobuf;
using Grpc.Core;
using miteRen.gRPC.Protos;

namespace Backend.Services;

public sealed class BusinessDirectoryService(Store store) : BusinessDirectoryRpc.BusinessDirectoryRpcBase
{
    private List<BusinessDirectoryItem> Entries => Seed.Messages<BusinessDirectoryItem>(store.Seed.BusinessDirectory);

    public override Task GetPartnerByTaxNumber(TaxRequest request, IServerStreamWriter<BusinessDirectoryItem> responseStream, ServerCallContext context)
        => Write(Entries.Where(e => request.TaxNumbers.Contains(e.TaxNumber)), responseStream);

    public override Task GetPartnerByTransactionAccount(AccRequest request, IServerStreamWriter<BusinessDirectoryItem> responseStream, ServerCallContext context)
        => Write(Entries.Where(e => e.ListTransactionAccount.Any(a => a.TransactionAccount_ == request.Account || a.IBAN == request.Account)), responseStream);

    public override Task GetPartnerByName(NameRequest request, IServerStreamWriter<BusinessDirectoryItem> responseStream, ServerCallContext context)
        => Write(Entries.Where(e => e.FullName.Contains(request.Name, StringComparison.OrdinalIgnoreCase) || e.ShortName.Contains(request.Name, StringComparison.OrdinalIgnoreCase)), responseStream);

    public override Task GetPartnerByRegistrationNumber(RegistrationNumberRequest request, IServerStreamWriter<BusinessDirectoryItem> responseStream, ServerCallContext context)
        => Write(Entries.Where(e => e.CompanyRegistrationNumber == request.RegistrationNumber), responseStream);

    public static async Task Write<T>(IEnumerable<T> entries, IServerStreamWriter<T> responseStream)
    {
        foreach (var entry in entries)
            await responseStream.WriteAsync(entry);
    }
}

/// <summary>The same register in the VPI messages, which share the business directory's field names.</summary>
public sealed class VpiService(Store store) : VpiRpc.VpiRpcBase
{
    private List<VpiItem> Entries => Seed.Messages<VpiItem>(store.Seed.BusinessDirectory);

    public override Task GetPartnerByTaxNumber(VPITaxRequest request, IServerStreamWriter<VpiItem> responseStream, ServerCallContext context)
        => BusinessDirectoryService.Write(Entries.Where(e => request.TaxNumbers.Contains(e.TaxNumber)), responseStream);

    public override Task GetPartnerByTransactionAccount(VPIAccRequest request, IServerStreamWriter<VpiItem> responseStream, ServerCallContext context)
        => BusinessDirectoryService.Write(Entries.Where(e => e.ListTransactionAccount.Any(a => a.TransactionAccount == request.Account || a.IBAN == request.Account)), responseStream);

    public override Task GetPartnerByName(VPINameRequest request, IServerStreamWriter<VpiItem> responseStream, ServerCallContext context)
        => BusinessDirectoryService.Write(Entries.Where(e => e.FullName.Contains(request.Name, StringComparison.OrdinalIgnoreCase) || e.ShortName.Contains(request.Name, StringComparison.OrdinalIgnoreCase)), responseStream);

    public override Task GetPartnerByRegistrationNumber(VPIRegistrationNumberRequest request, IServerStreamWriter<VpiItem> responseStream, ServerCallContext context)
        => BusinessDirectoryService.Write(Entries.Where(e => e.CompanyRegistrationNumber == request.RegistrationNumber), responseStream);
}
