/*
 * Looks up a single postal number row in the code table, optionally filtered by code and country,
 * and maps it to a DTO with AutoMapper. Each call opens and disposes its own context.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using miteRen.Core.Application.Client.Features.CodeTable.Services;
using miteRen.Infrastructure.Client.Persistence.App;

namespace miteRen.Infrastructure.Client.Services
{
    public class PostalNumberService : IPostalNumberService
    {
        public IPosDbContextFactory DbFactory { get; }
        public IMapper Mapper { get; }

        public PostalNumberService(IPosDbContextFactory dbFactory, IMapper mapper)
        {
            DbFactory = dbFactory;
            Mapper = mapper;
        }

        public async Task<PostalNumberDto> GetPostalNumber(GetPostalNumberQuery query, CancellationToken cancellationToken = default)
        {
            var db = await DbFactory.CreateDbContextAsync();

            try
            {
                var postalNumber = new PostalNumberDto();
                var codeTable = db.PostalNumbers.AsQueryable();
                var postalCode = query.PostalNumber;
                // A blank code adds no code filter, so with no country either the first row of the
                // table is returned.
                if (!string.IsNullOrWhiteSpace(postalCode))
                {
                    // Trims and left-pads to five characters, e.g. " 123 " becomes "00123"; a code
                    // longer than five characters is kept as is.
                    postalCode = postalCode.Trim().PadLeft(5, '0');
                    codeTable = codeTable.Where(p => p.Code == postalCode);
                }

                // An empty CountryCode means no country filter.
                if (!string.IsNullOrEmpty(query.CountryCode))
                {
                    codeTable = codeTable.Where(p => p.CountryCode == query.CountryCode);
                }

                // Take(1) with no ordering returns whichever matching row the database yields
                // first; with no match, null is passed to the mapper.
                postalNumber = Mapper.Map<PostalNumberDto>(await codeTable.Take(1).FirstOrDefaultAsync(cancellationToken));
                return postalNumber;
            }
            finally
            {
                if (db != null) await db.DisposeAsync();
            }
        }
    }
}
