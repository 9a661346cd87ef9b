/*
 * Serial numbers for an item come from the remote service through the mediator, while a query of
 * locally used serial numbers runs alongside it on the same context. If the server cannot be
 * reached, the list is built instead from the local SerialNumbers table. Each local entry is
 * flagged Used from that set, given its legal person's name and given a localized document-type
 * label when one exists.
 */
using AutoMapper;
using miteRen.Core.Application.Client.Features.SerialNumber.Queries;
using MediatR;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Common.DTOs;
using miteRen.Common.Enumerations;
using miteRen.Core.Application.Client.Features.SerialNumber.Services;
using miteRen.Infrastructure.Client.Persistence.App;
using Microsoft.EntityFrameworkCore;
using miteRen.Core.Domain.Client.Entities.Invoice;
using Grpc.Core;
using miteRen.Core.Domain.Client.Exceptions;

namespace miteRen.Infrastructure.Client.Services;

public class SerialNumberService : ISerialNumberService
{
    private readonly IRemoteSerialNumberService _remote;
    private readonly IPosDbContextFactory _dbFactory;
    private readonly IMapper _mapper;
    private readonly IMediator _mediator;

    public SerialNumberService(
        IRemoteSerialNumberService remoteSerialNumberService,
        IPosDbContextFactory dbFactory,
        IMapper mapper, IMediator mediator)
    {
        _remote = remoteSerialNumberService;
        _dbFactory = dbFactory;
        _mapper = mapper;
        _mediator = mediator;
    }

    public async Task<List<SerialNumberDto>> GetSerialNumbers(GetSerialNumbersQuery request, CancellationToken cancellationToken)
    {
        // The context stays open until the method returns, so both the used-number query and the
        // local fallback run on it.
        await using var db = _dbFactory.CreateDbContext();
        // Starts before the try so its result is still available to the fallback once the remote
        // call has failed.
        var usedTask = GetUsedSerialNumbersAsync(db, cancellationToken);
        try
        {
            var remoteRequest = _mapper.Map<GetRemoteSerialNumbersQuery>(request);
            var remoteTask = _mediator.Send(remoteRequest, cancellationToken);

            // If either task faults, awaiting WhenAll rethrows that exception, so a failure in the
            // local query also reaches the catch filter.
            await Task.WhenAll(remoteTask, usedTask);
            // Result does not block here because both tasks have already completed.
            return remoteTask.Result;
        }
        catch (Exception ex) when (ex is HttpRequestException || ex is NoInternetAccessException || ex is RpcException { StatusCode: StatusCode.Unavailable })
        {
            // Only an unreachable server (HttpRequestException, a failed login before the call or an
            // unavailable gRPC server) falls back to the local store; cancellation and other errors
            // propagate.
            return await GetLocalSerialNumbersAsync(db, request, await usedTask, cancellationToken);
        }
    }

    /// <summary>
    /// A serial counts as used when its item quantities, summed over invoices not in the Ansent
    /// status, are positive; a line of 1 plus a line of -1 sums to 0 and leaves it unused.
    /// </summary>
    private static async Task<HashSet<string>> GetUsedSerialNumbersAsync(PosDbContext db, CancellationToken ct)
        => (await db.InvoiceItems.AsNoTracking()
            .Join(db.Invoices.AsNoTracking().Where(f => f.SynchronizationStatus != SynchronizationStatus.Ansent),
                item => item.InvoiceId, invoice => invoice.Id, (item, _) => item)
            .Where(item => !string.IsNullOrEmpty(item.SerialNumber))
            .GroupBy(item => item.SerialNumber)
            .Where(g => g.Sum(s => s.Quantity) > 0)
            .Select(g => g.Key)
            .ToListAsync(ct))
            .ToHashSet(StringComparer.Ordinal);

    private async Task<List<SerialNumberDto>> GetLocalSerialNumbersAsync(
        PosDbContext db,
        GetSerialNumbersQuery request, HashSet<string> usedSerialNumbers, CancellationToken ct)
    {
        // Without a localizer this stays null and every entry keeps its mapped document-type text.
        var localizedLabels = request.EnumLocalizer?.GetLocalizedEnum<SerialNumberDocumentType>();

        var records = await db.SerialNumbers.AsNoTracking()
            .Where(f => f.ItemCode == request.ItemCode)
            .Select(f => new { Serial = f, LegalPersonName = f.LegalPerson != null ? f.LegalPerson.Name : null })
            .ToListAsync(ct);

        var result = new List<SerialNumberDto>(records.Count);
        foreach (var r in records)
        {
            var dto = _mapper.Map<SerialNumberDto>(r.Serial);
            dto.Used = usedSerialNumbers.Contains(dto.Value);
            dto.LegalPersonName = r.LegalPersonName ?? string.Empty;
            if (localizedLabels != null && localizedLabels.TryGetValue(dto.DocumentType, out var label))
                dto.LocalizedDocumentType = label;
            result.Add(dto);
        }

        return result;
    }
}
