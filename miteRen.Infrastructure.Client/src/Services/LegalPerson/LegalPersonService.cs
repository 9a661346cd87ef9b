/*
 * Looks up legal persons by VAT number or by name and streams the matches to the caller. Each
 * search first asks the backend through MediatR and falls back to the local database only when
 * that call throws. If the caller set UseVPI, business-directory entries are appended after those
 * results, skipping entries equal to one already yielded with the same VAT number. The other
 * methods are plain reads: each opens its own no-tracking DbContext from the factory and maps
 * entities to DTOs with AutoMapper.
 */
using AutoMapper;
using miteRen.Logger.Interfaces;
using miteRen.Common.DTOs;
using miteRen.Common.Enumerations;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using miteRen.Core.Application.Client.Features.LegalPersons.Queries;
using miteRen.Core.Application.Client.Features.RPC.BusinessDirectory.Queries;
using miteRen.Core.Application.Client.Features.RPC.LegalPerson.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Core.Domain.Client.Exceptions;
using miteRen.Infrastructure.Client.Persistence.App;
using MediatR;
using Microsoft.EntityFrameworkCore;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace miteRen.Infrastructure.Client.Services.LegalPerson
{
    using LegalPerson = miteRen.Core.Domain.Client.Entities.LegalPerson;

    public class LegalPersonService : ILegalPersonService
    {
        public LegalPersonService(IPosDbContextFactory dbFactory, IMapper mapper, IMediator mediator, ILogger logger)
        {
            DbFactory = dbFactory;
            Mapper = mapper;
            Mediator = mediator;
            Logger = logger;
        }
        public IPosDbContextFactory DbFactory { get; }
        public IMapper Mapper { get; }
        public IMediator Mediator { get; }
        public ILogger Logger { get; }
        /// <summary>
        /// Yields backend or local matches first, then optional directory matches, so a consumer
        /// sees the earlier results even if the directory step ends the sequence.
        /// </summary>
        public async IAsyncEnumerable<LegalPersonSearchDto> GetLegalPersonByVAT(GetLegalPersonByVATQuery query, [EnumeratorCancellation] CancellationToken cancellationToken = default)
        {
            // When AnyFilter is false the sequence is empty and nothing is logged.
            if (!query.AnyFilter())
                yield break;

            var legalPersons = new List<LegalPersonSearchDto>();
            Logger.AddToLog("LegalPersonSearch", $"Query: {query.VAT}", LogType.Debug);
            // An empty VAT still gets logged, then ends the sequence with no results.
            if (string.IsNullOrEmpty(query.VAT))
                yield break;
            try
            {
                // UseVPI is forced to false here because the directory lookup happens separately
                // below, driven by the caller's own query.UseVPI.
                var result = await Mediator.Send(new GetLegalPersonByVATBackendQuery()
                {
                    VAT = query.VAT,
                    UseVPI = false
                }, cancellationToken);
                // A null or unsuccessful result leaves the list empty without a local fallback;
                // only an exception switches to the local database.
                if (result != null && result.Succeeded && result.Data != null)
                {
                    foreach (var item in result.Data)
                    {
                        item.ResponseType = LegalPersonResponse.BackendDB;
                        legalPersons.Add(item);
                    }
                    Logger.AddToLog("LegalPersonSearch", $"Backend: {legalPersons.Count}", LogType.Debug);
                }
            }
            catch
            {
                // Discards any backend items added before the throw, so the list never mixes
                // BackendDB and LocalDB entries.
                legalPersons.Clear();
                // Exact, case-sensitive match on VatNumber; rows whose VatNumber is null are
                // excluded.
                var locals = GetLocalLegalPerson(f => f.VatNumber != null && f.VatNumber.Equals(query.VAT));
                Logger.AddToLog("LegalPersonSearch", $"Local: {locals.Count()}", LogType.Debug);
                if (locals != null && locals.Any())
                {
                    foreach (var item in locals)
                    {
                        item.ResponseType = LegalPersonResponse.LocalDB;
                        legalPersons.Add(item);
                    }
                }
            }

            // Backend or local results are yielded before the directory call, so they reach the
            // consumer even when that call fails.
            foreach (var item in legalPersons)
            {
                yield return item;
            }

            if (!query.UseVPI)
            {
                yield break;
            }

            // The directory query takes a list of tax numbers; here it holds exactly the one
            // searched VAT.
            var vpiQuery = new GetBusinessDirectoryTaxQuery()
            {
                TaxNumbers = new List<string>(1)
                {
                    query.VAT
                }
            };
            Result<List<BusinessDirectoryDto>> businessDirectory = null;
            // RpcException and NoInternetAccessException end the sequence quietly; any other
            // exception reaches the consumer after the earlier items have already been yielded.
            try
            {
                businessDirectory = await Mediator.Send(vpiQuery, cancellationToken);
            }
            catch (Grpc.Core.RpcException)
            {
                yield break;
            }
            catch (NoInternetAccessException)
            {
                yield break;
            }
            Logger.AddToLog("LegalPersonSearch", $"VPI: {businessDirectory.Data?.Count}", LogType.Debug);
            if (businessDirectory is null || businessDirectory.Data is null || !businessDirectory.Data.Any())
            {
                yield break;
            }

            // The directory returns a complete list, so it is mapped in one call rather than
            // streamed.
            var directoryResults = Mapper.Map<List<BusinessDirectoryDto>, List<LegalPersonSearchDto>>(businessDirectory.Data ?? new List<BusinessDirectoryDto>());
            foreach (var item in directoryResults)
            {
                // A directory entry with no identification number and NoData liability is reported
                // as VAT liability No.
                if (string.IsNullOrEmpty(item.IdentificationNumber) && item.VATLiability == VATLiability.NoData)
                {
                    item.VATLiability = VATLiability.No;
                }
                // Pairs the directory entry with an earlier backend or local result that has the
                // same VatNumber, if any.
                var exists = legalPersons?.Where(f => f.VatNumber.Equals(item.VatNumber))?.FirstOrDefault();
                if (exists is not null)
                {
                    // Identical to the earlier result by LegalPersonSearchDto.Equals means it is
                    // skipped; a differing one is yielded too, so a consumer can receive two
                    // entries with the same VAT number.
                    if (exists.Equals(item))
                    {
                        continue;
                    }
                    yield return item;
                    continue;
                }
                yield return item;
            }
        }
        /// <summary>
        /// Works like the VAT search, but matches by name or loyalty card code, and the directory
        /// results arrive as an async stream.
        /// </summary>
        public async IAsyncEnumerable<LegalPersonSearchDto> GetLegalPersonByName(GetLegalPersonByNameQuery query, [EnumeratorCancellation] CancellationToken cancellationToken = default)
        {
            if (!query.AnyFilter())
                yield break;

            var legalPersons = new List<LegalPersonSearchDto>();
            Logger.AddToLog("LegalPersonSearch", $"Query: {query.Name}", LogType.Debug);
            if (string.IsNullOrEmpty(query.Name))
                yield break;
            try
            {
                // IsCode is passed through so the backend knows whether Name holds a loyalty card
                // code.
                var result = await Mediator.Send(new GetLegalPersonByNameBackendQuery()
                {
                    Name = query.Name,
                    IsCode = query.IsCode,
                    UseVPI = false
                }, cancellationToken);
                if (result != null && result.Succeeded && result.Data != null)
                {
                    foreach (var item in result.Data)
                    {
                        item.ResponseType = LegalPersonResponse.BackendDB;
                        legalPersons.Add(item);
                    }
                    Logger.AddToLog("LegalPersonSearch", $"Backend: {legalPersons.Count}", LogType.Debug);
                }
            }
            catch
            {
                legalPersons.Clear();
                // Starts empty so the loop below adds nothing if neither branch finds rows.
                IEnumerable<LegalPersonSearchDto> locals = Array.Empty<LegalPersonSearchDto>();
                // In code mode Name is matched as a case-insensitive substring of the loyalty card
                // number, and only valid cards count.
                if (query.IsCode)
                {
                    locals = GetLocalLegalPerson(f => f.LoyalityCardNumber != null
                                                     && f.LoyalityCardValid
                                                     && f.LoyalityCardNumber.ToUpper().Contains(query.Name.ToUpper()));
                }
                else
                {
                    // Folds Č, Š and Ž (both cases) to C, S and Z on both sides before
                    // uppercasing, so "šola" finds a stored "ŠOLA" as "SOLA"; other diacritics are
                    // left as they are.
                    var name = query.Name.Replace("Č", "C").Replace("č", "c").Replace("Š", "S").Replace("š", "s").Replace("Ž", "Z").Replace("ž", "z").ToUpper();
                    locals = GetLocalLegalPerson(f => f.Name.Replace("Č", "C").Replace("č", "c").Replace("Š", "S").Replace("š", "s").Replace("Ž", "Z").Replace("ž", "z").ToUpper().Contains(name));
                }

                if (locals != null)
                {
                    foreach (var item in locals)
                    {
                        item.ResponseType = LegalPersonResponse.LocalDB;
                        legalPersons.Add(item);
                    }
                }
            }

            foreach (var item in legalPersons)
            {
                yield return item;
            }

            if (!query.UseVPI)
            {
                yield break;
            }

            // Searches the directory by the same text, even when IsCode is set.
            var vpiQuery = new GetBusinessDirectoryNameQuery()
            {
                Name = query.Name
            };
            Result<IAsyncEnumerable<BusinessDirectoryDto>> businessDirectory = null;
            try
            {
                businessDirectory = await Mediator.Send(vpiQuery, cancellationToken);
            }
            catch (Grpc.Core.RpcException)
            {
                yield break;
            }
            catch (NoInternetAccessException)
            {
                yield break;
            }
            // A null result or stream ends the sequence after the backend or local items.
            if (businessDirectory is null || businessDirectory.Data is null)
            {
                yield break;
            }

            // Items are mapped and yielded one by one as the directory stream produces them,
            // rather than collected first.
            await foreach (var item in businessDirectory.Data)
            {
                var json = Mapper.Map<LegalPersonSearchDto>(item);
                if (string.IsNullOrEmpty(json.IdentificationNumber) && json.VATLiability == VATLiability.NoData)
                {
                    json.VATLiability = VATLiability.No;
                }
                // Unlike the VAT search, earlier results with a null VatNumber are skipped when
                // looking for a match.
                var exists = legalPersons?.Where(f => f.VatNumber != null && f.VatNumber.Equals(json.VatNumber))?.FirstOrDefault();
                if (exists is not null)
                {
                    if (exists.Equals(json))
                    {
                        continue;
                    }
                    yield return json;
                    continue;
                }
                yield return json;
            }
        }
        /// <summary>
        /// Synchronous local query that copies the matches into a list, so the result stays usable
        /// after the context is disposed; ResponseType is left for the callers to set.
        /// </summary>
        public IEnumerable<LegalPersonSearchDto> GetLocalLegalPerson(Expression<Func<LegalPerson, bool>> predicate)
        {
            using (var dbContext = DbFactory.CreateDbContext())
            {
                // AsNoTracking fits here because the entities are only read and mapped, never
                // saved.
                var lps = dbContext.LegalPersons.AsNoTracking();
                lps = lps.Where(predicate);
                var list = new List<LegalPersonSearchDto>();
                // Any runs the filtered query once, then the foreach runs it again to read the
                // rows.
                if (lps.Any())
                    foreach (var item in lps)
                    {
                        list.Add(Mapper.Map<LegalPersonSearchDto>(item));
                    }
                return list;
            }
        }
        /// <summary>
        /// Returns the mapped legal person with the given Id, or null when no row matches.
        /// </summary>
        public async Task<LegalPersonSearchDto> GetLegalPersonById(GetLegalPersonByIdQuery query, CancellationToken cancellationToken = default)
        {
            // await using disposes the context when the method returns, so each call uses a
            // short-lived context.
            await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);
            var lp = await dbContext.LegalPersons.AsNoTracking().Where(f => f.Id.Equals(query.Id)).FirstOrDefaultAsync(cancellationToken);
            return lp is not null ? Mapper.Map<LegalPersonSearchDto>(lp) : null;
        }
        /// <summary>
        /// Loads every legal person row into memory with no filter, then maps the whole list.
        /// </summary>
        public async Task<List<LegalPersonDto>> GetLegalPersons(GetLegalPersonsQuery query, CancellationToken cancellationToken = default)
        {
            await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);
            var lps = await dbContext.LegalPersons.AsNoTracking().ToListAsync(cancellationToken);
            return Mapper.Map<List<LegalPersonDto>>(lps);
        }

        /// <summary>
        /// Returns every legal person type; the query argument is not read.
        /// </summary>
        public async Task<List<LegalPersonTypeDto>> GetLegalPersonTypes(GetLegalPersonTypesQuery query, CancellationToken cancellationToken = default)
        {
            await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);
            var legalPersonTypes = await dbContext.LegalPersonTypes.AsNoTracking().ToListAsync(cancellationToken);
            return Mapper.Map<List<LegalPersonTypeDto>>(legalPersonTypes);
        }
        /// <summary>
        /// Returns every discount group; the query argument is not read.
        /// </summary>
        public async Task<List<LegalPersonDiscountGroupDto>> GetLegalPersonDiscountGroups(GetLegalPersonDiscountGroupsQuery query, CancellationToken cancellationToken = default)
        {
            await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);
            var discountGroups = await dbContext.LegalPersonDiscountGroups.AsNoTracking().ToListAsync(cancellationToken);
            return Mapper.Map<List<LegalPersonDiscountGroupDto>>(discountGroups);

        }
        /// <summary>
        /// Returns the mapped type with the given Id, or null when no row matches.
        /// </summary>
        public async Task<LegalPersonTypeDto> GetLegalPersonTypeById(GetLegalPersonTypeByIdQuery query, CancellationToken cancellationToken = default)
        {
            await using var dbContext = await DbFactory.CreateDbContextAsync(cancellationToken);
            var legalPersonType = await dbContext.LegalPersonTypes.AsNoTracking().Where(f => f.Id.Equals(query.Id)).FirstOrDefaultAsync(cancellationToken);
            return legalPersonType is not null ? Mapper.Map<LegalPersonTypeDto>(legalPersonType) : null;
        }
    }
}
