/*
 * Queries the backend for legal persons by VAT number or by name as async streams. It also fetches
 * one person or that person's advances, and validates an advance.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.RPC.LegalPerson.Queries;

namespace miteRen.Core.Application.Client.Services
{
    public interface ILegalPersonRemoteService
    {
        public IAsyncEnumerable<LegalPersonSearchDto> GetLegalPersonByVAT(GetLegalPersonByVATBackendQuery query, CancellationToken cancellationToken = default);
        public IAsyncEnumerable<LegalPersonSearchDto> GetLegalPersonByName(GetLegalPersonByNameBackendQuery query, CancellationToken cancellationToken = default);
        /// <summary>
        /// The result is nullable, so callers must handle a null person.
        /// </summary>
        public Task<LegalPersonSearchDto?> GetBackendLegalPerson(GetBackendLegalPersonQuery query, CancellationToken cancellationToken = default);
        public IAsyncEnumerable<AdvanceDto> GetBackendLegalPersonAdvances(GetLegalPersonAdvancesBackendQuery query, CancellationToken cancellationToken = default);
        /// <summary>
        /// GetAdvanceValidation returns a plain Result, so its outcome carries no data.
        /// </summary>
        public Task<Result> GetAdvanceValidation(GetAdvanceValidationQuery query, CancellationToken cancellationToken = default);
    }
}
