/*
 * Reads EAN code configurations, EAN codes and PLU codes from the local POS database and returns
 * them as DTOs through AutoMapper. Each method opens its own context from the factory, reads
 * without change tracking, and disposes the context when it returns. Every query loads the whole
 * table into memory before mapping. Only the PLU codes come back in a defined order.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using miteRen.Core.Application.Client.Features.CodeTable.Services;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Infrastructure.Client.Persistence.App;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Infrastructure.Client.Services
{
    public class EANCodeService : IEANService
    {
        public EANCodeService(IPosDbContextFactory dbFactory, IMapper mapper)
        {
            DbFactory = dbFactory;
            Mapper = mapper;
        }

        /// <summary>
        /// A factory is kept instead of a context, so each call gets a fresh, short-lived context.
        /// </summary>
        public IPosDbContextFactory DbFactory { get; }
        public IMapper Mapper { get; }

        #region Query methods
        public IEnumerable<EANCodeConfigDto> GetEANCodeConfigurations(GetEANCodeConfigsQuery query, CancellationToken cancellationToken = default)
        {
            using var localcontext = DbFactory.CreateDbContext();

            var eancodeConfigurations = localcontext
                                                            .EANCodeConfigurations
                                                            .AsNoTracking()
                                                            .ToList()
                                                            .Select(x => Mapper.Map<EANCodeConfigDto>(x))
                                                            .ToList();

            // The final ToList has already run, so the list stays usable after the using disposes
            // the context.
            return eancodeConfigurations;
        }

        public IEnumerable<EANCodeDto> GetEANCodes(GetEANCodesQuery query, CancellationToken cancellationToken = default)
        {
            using var localcontext = DbFactory.CreateDbContext();

            var eancodes = localcontext
                                                            .EANCodes
                                                            .AsNoTracking()
                                                            .ToList()
                                                            .Select(x => Mapper.Map<EANCodeDto>(x))
                                                            .ToList();

            // Rows come back in whatever order the database returns, because no ordering is
            // applied.
            return eancodes;
        }

        public IEnumerable<PLUCodeDto> GetPLUCodes(GetPLUCodesQuery query, CancellationToken cancellationToken = default)
        {
            using var localcontext = DbFactory.CreateDbContext();

            var plucodes = localcontext                                                
                                                            .PLUCodes
                                                            .OrderBy(x => x.EANCode)
                                                            .AsNoTracking()
                                                            .ToList()
                                                            .Select(x => Mapper.Map<PLUCodeDto>(x))
                                                            .ToList();

            return plucodes;
        }
        #endregion
    }
}
