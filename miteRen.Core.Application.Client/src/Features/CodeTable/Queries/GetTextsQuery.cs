/*
 * Pairs a parameterless GetTextsQuery with its handler. The handler resolves ITextService in a new
 * DI scope and passes the request to GetItems. It returns the materialized list as a success
 * Result, or the exception message as a failure Result.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.CodeTable.Services;
using MediatR;
using Microsoft.Extensions.DependencyInjection;

namespace miteRen.Core.Application.Client.Features.CodeTable.Queries
{
    public class GetTextsQuery : IRequest<Result<IEnumerable<TextDto>>>
    {
    }

    public class GetTextsQueryHandler : IRequestHandler<GetTextsQuery, Result<IEnumerable<TextDto>>>
    {
        public GetTextsQueryHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

        public IServiceScopeFactory ServiceScopeFactory { get; }

        public async Task<Result<IEnumerable<TextDto>>> Handle(GetTextsQuery request, CancellationToken cancellationToken)
        {
            using var scope = ServiceScopeFactory.CreateScope();

            try
            {
                var items = scope.ServiceProvider.GetRequiredService<ITextService>();
                // ToList runs the enumeration while the scope is still open and inside the try, so
                // errors from deferred evaluation are caught too.
                var list = items.GetItems(request, cancellationToken).ToList();

                return await Result<IEnumerable<TextDto>>.SuccessAsync(list);
            }
            catch (Exception ex)
            {
                return await Result<IEnumerable<TextDto>>.FailureAsync(ex.Message);
            }
        }
    }
}
