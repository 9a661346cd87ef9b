/*
 * Gives the point of sale its voucher operations. The voucher item list comes from the local
 * database, while serial lookup, sale, use, refund and synchronization go to a remote voucher
 * service over gRPC. Each remote method takes a client from the base class's PrepareClient for the
 * incoming query or command and copies the relevant fields into a protobuf request. It then awaits
 * the call and either maps the reply to DTOs with AutoMapper or returns the reply's success flag.
 * The class keeps no state of its own beyond the injected services.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Google.Protobuf.WellKnownTypes;
using miteRen.Common.DTOs;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Features.PosHardware.Queries;
using miteRen.Core.Application.Client.Features.RPC;
using miteRen.Core.Application.Client.Features.Vouchers.Commands;
using miteRen.Core.Application.Client.Services;
using miteRen.gRPC.Client;
using miteRen.gRPC.Protos;
using miteRen.Infrastructure.Client.Persistence.App;
using DateTime = System.DateTime;
using Voucher = miteRen.gRPC.Protos.Voucher;
using VoucherRpcClient = miteRen.gRPC.Protos.VoucherRpc.VoucherRpcClient;

namespace miteRen.Infrastructure.Client.Services;

public class VoucherService : BaseRpcClient<VoucherRpcClient>, IVoucherService
{
    public VoucherService(IPosDbContextFactory dbFactory,
                            IMapper mapper,
                            MediatR.IMediator mediator,
                            GrpcChannelProvider channelProvider,
                            Common.Interfaces.IVersionService versionService)
    : base(channelProvider, versionService)
    {
        DbFactory = dbFactory;
        Mapper = mapper;
        Mediator = mediator;
    }

    #region ------- Properties -------

    public IPosDbContextFactory DbFactory { get; }
    public IMapper Mapper { get; }

    public MediatR.IMediator Mediator { get; }

    #endregion

    #region ------- Methods -------

    /// <summary>
    /// Reads from the local database, not the remote service. A fresh context is created for each
    /// call and disposed when the method returns. AsNoTracking keeps the loaded entities out of
    /// change tracking because they are only mapped and returned.
    /// </summary>
    public async Task<List<ItemDto>> GetVouchers(GetVoucherListQuery query, CancellationToken cancellationToken = default)
    {
        await using var context = await DbFactory.CreateDbContextAsync(cancellationToken);
        // Voucher items are the stored items with a voucher type.
        var vouchers = await context.Items.AsNoTracking().Where(i => i.VoucherType != (int)Common.Enumerations.VoucherType.None).ToListAsync(cancellationToken);
        return Mapper.Map<List<ItemDto>>(vouchers);
    }

    /// <summary>
    /// Lazy server stream: the request is sent only when the caller starts enumerating, and each
    /// reply is mapped and yielded as it arrives. EnumeratorCancellation lets a token supplied
    /// through WithCancellation reach both the call and MoveNext.
    /// </summary>
    public async IAsyncEnumerable<VoucherDto> GetVoucherSerials(
        GetVoucherSerialListQuery query,
        [EnumeratorCancellation] CancellationToken cancellationToken = default)
    {
        var client = PrepareClient(query);

        var request = new VoucherRequest();

        // Null or empty filters are left unset because generated protobuf string setters reject
        // null. An unset string field is sent as an empty string.
        if (!string.IsNullOrEmpty(query.Serial))
        {
            request.Serial = query.Serial;
        }

        if (!string.IsNullOrEmpty(query.ItemCode))
        {
            request.ItemCode = query.ItemCode;
        }

        // Timestamp.FromDateTime accepts only UTC values, so local time is converted first;
        // passing DateTime.Now directly would throw.
        request.DateTime = Timestamp.FromDateTime(DateTime.Now.ToUniversalTime());

        // Disposing the call when enumeration finishes, or when the caller stops early, releases
        // the stream.
        using var response = client.GetVouchers(request, cancellationToken: cancellationToken);

        while (await response.ResponseStream.MoveNext(cancellationToken))
        {
            var item = response.ResponseStream.Current;
            var dto = Mapper.Map<VoucherDto>(item);

            yield return dto;
        }
    }

    /// <summary>
    /// Unary counterpart of GetVoucherSerials: the same filter and timestamp rules apply, but a
    /// single reply is mapped.
    /// </summary>
    public async Task<VoucherDto> GetVoucher(GetVoucherSerialQuery query, CancellationToken cancellationToken = default)
    {
        var client = PrepareClient(query);

        var request = new VoucherRequest();

        if (!string.IsNullOrEmpty(query.Serial))
        {
            request.Serial = query.Serial;
        }

        if (!string.IsNullOrEmpty(query.ItemCode))
        {
            request.ItemCode = query.ItemCode;
        }

        request.DateTime = Timestamp.FromDateTime(DateTime.Now.ToUniversalTime());

        var response = await client.GetVoucherAsync(request, cancellationToken: cancellationToken);

        return Mapper.Map<VoucherDto>(response);
    }

    public async Task<bool> SellVoucher(SetVoucherSoldCommand command, CancellationToken cancellationToken = default)
    {
        var client = PrepareClient(command);

        var request = new SellUseVoucherRequest();

        if (!string.IsNullOrEmpty(command.Serial))
        {
            request.Serial = command.Serial;
        }

        if (!string.IsNullOrEmpty(command.ItemCode))
        {
            request.ItemCode = command.ItemCode;
        }

        request.DateTime = Timestamp.FromDateTime(DateTime.Now.ToUniversalTime());
        // Missing invoice number, year and value are sent as 0.
        request.InvoiceNumber = command.InvoiceNumber ?? 0;
        request.InvoiceYear = command.InvoiceYear ?? 0;
        // The decimal is converted to the protobuf double, so 12.50m becomes 12.5. Values with
        // many decimal places can lose precision in this conversion.
        request.Value = (double)(command.Value ?? 0.0m);

        var response = await client.SellVoucherAsync(request, cancellationToken: cancellationToken);

        return response.IsSuccessful;
    }

    /// <summary>
    /// Builds the same request as SellVoucher, with the same null-to-zero rules, but calls
    /// UseVoucherAsync instead.
    /// </summary>
    public async Task<bool> UseVoucher(SetVoucherUsedCommand command, CancellationToken cancellationToken = default)
    {
        var client = PrepareClient(command);

        var request = new SellUseVoucherRequest();

        if (!string.IsNullOrEmpty(command.Serial))
        {
            request.Serial = command.Serial;
        }

        if (!string.IsNullOrEmpty(command.ItemCode))
        {
            request.ItemCode = command.ItemCode;
        }

        request.DateTime = Timestamp.FromDateTime(DateTime.Now.ToUniversalTime());
        request.InvoiceNumber = command.InvoiceNumber ?? 0;
        request.InvoiceYear = command.InvoiceYear ?? 0;
        request.Value = (double)(command.Value ?? 0.0m);

        var response = await client.UseVoucherAsync(request, cancellationToken: cancellationToken);

        return response.IsSuccessful;
    }

    public async Task<bool> RefundVoucher(VoucherRefundCommand command, CancellationToken cancellationToken = default)
    {
        var client = PrepareClient(command);

        // Unlike sale and use, no timestamp is set, so the request's DateTime stays unset.
        var request = new VoucherRequest();

        if (!string.IsNullOrEmpty(command.Serial))
        {
            request.Serial = command.Serial;
        }

        if (!string.IsNullOrEmpty(command.ItemCode))
        {
            request.ItemCode = command.ItemCode;
        }

        var response = await client.RefundVoucherAsync(request, cancellationToken: cancellationToken);

        return response.IsSuccessful;
    }

    public async Task<bool> SynchronizeVouchers(VoucherSyncCommand command,
                                                CancellationToken cancellationToken = default)
    {
        // prepare Client
        var client = PrepareClient(command);

        // All sold vouchers go into one request, so an empty SoldVouchers list still sends one
        // call with no vouchers.
        var request = new SynchronizeVouchersRequest();
        
        // Translate vouchers.
        foreach (var voucher in command.SoldVouchers)
        {
            // A missing SaleDateTime becomes default(DateTimeOffset), which is 0001-01-01 UTC, the
            // earliest instant a Timestamp can hold.
            request.Vouchers.Add(new VoucherRequest()
            {
                ItemCode = voucher.ItemCode,
                Serial = voucher.Serial,
                DateTime = Timestamp.FromDateTimeOffset(voucher.SaleDateTime.GetValueOrDefault())
            });
        }

        var response = await client.SynchronizeVoucherAsync(request, cancellationToken: cancellationToken);

        return response.IsSuccessful;
    }

    #endregion
}
