/*
 * Declares customer queries: VAT and name searches stream LegalPersonSearchDto results, a lookup
 * by id may yield null, a predicate runs over local LegalPerson entities, and lists of persons,
 * types and discount groups load whole.
 */
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Features.LegalPersons.Queries;
using System.Linq.Expressions;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using miteRen.Core.Domain.Client.Entities;

namespace miteRen.Core.Application.Client.Services;

/// <summary>
/// Customer lookups against local data.
/// </summary>
public interface ILegalPersonService
{
    /// <summary>
    /// Both searches return async streams, so callers consume results with await foreach as they
    /// arrive.
    /// </summary>
    public IAsyncEnumerable<LegalPersonSearchDto> GetLegalPersonByVAT(GetLegalPersonByVATQuery query, CancellationToken cancellationToken = default);
    public IAsyncEnumerable<LegalPersonSearchDto> GetLegalPersonByName(GetLegalPersonByNameQuery query, CancellationToken cancellationToken = default);

    /// <summary>
    /// The nullable result means callers must handle a missing person.
    /// </summary>
    public Task<LegalPersonSearchDto?> GetLegalPersonById(GetLegalPersonByIdQuery query, CancellationToken cancellationToken = default);

    /// <summary>
    /// Runs the predicate over the local LegalPerson entities.
    /// </summary>
    IEnumerable<LegalPersonSearchDto> GetLocalLegalPerson(Expression<Func<LegalPerson, bool>> predicate);

    /// <summary>
    /// These return whole lists rather than streams, so every matching entry is in memory once the
    /// task completes.
    /// </summary>
    Task<List<LegalPersonDto>> GetLegalPersons(GetLegalPersonsQuery query, CancellationToken cancellationToken = default);

    Task<List<LegalPersonTypeDto>> GetLegalPersonTypes(GetLegalPersonTypesQuery query, CancellationToken cancellationToken = default);

    /// <summary>
    /// Yields null when the id is unknown.
    /// </summary>
    Task<LegalPersonTypeDto?> GetLegalPersonTypeById(GetLegalPersonTypeByIdQuery query, CancellationToken cancellationToken = default);
    Task<List<LegalPersonDiscountGroupDto>> GetLegalPersonDiscountGroups(GetLegalPersonDiscountGroupsQuery query, CancellationToken cancellationToken = default);
}
