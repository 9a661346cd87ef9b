/*
 * Defines an asynchronous lookup that returns a single postal number record for a query, with
 * optional cancellation.
 */
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Features.CodeTable.Services
{
    public interface IPostalNumberService
    {
        Task<PostalNumberDto> GetPostalNumber(GetPostalNumberQuery query, CancellationToken cancellationToken = default);
    }
}
