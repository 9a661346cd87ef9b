/*
 * Reads button schemas from the POS database and maps them to ButtonSchemaDto through AutoMapper.
 * Each method opens its own context from the factory, queries without change tracking because
 * results are only read, and disposes the context before returning.
 */
using AutoMapper;
using miteRen.Common;
using miteRen.Core.Application.Client.Features.ButtonSchema.DTOs;
using miteRen.Core.Application.Client.Features.ButtonSchemas.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Infrastructure.Client.Persistence.App;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Infrastructure.Client.Services
{
    public class ButtonSchemaService : IButtonSchemaService
    {
        public ButtonSchemaService(IPosDbContextFactory dbFactory, IMapper mapper)
        {
            DbFactory = dbFactory;
            Mapper = mapper;
        }

        public IPosDbContextFactory DbFactory { get; }
        public IMapper Mapper { get; }

        /// <summary>
        /// Runs synchronously and wraps the result in a completed task. With an empty Id the filter
        /// is skipped and the first row the database returns is used; when no row matches, the task
        /// holds null.
        /// </summary>
        public Task<ButtonSchemaDto> GetSchema(GetButtonSchemaQuery query, CancellationToken cancellationToken = default)
        {
            using (var db = DbFactory.CreateDbContext())
            {
                var schemas = db.ButtonSchema.AsNoTracking();
                if (!string.IsNullOrEmpty(query.Id))
                {
                    schemas = schemas.Where(w => w.Id == query.Id);
                }
                var schema = schemas.FirstOrDefault();
                if (schema != null)
                {
                    return Task.FromResult(Mapper.Map<ButtonSchemaDto>(schema));
                }
                return Task.FromResult((ButtonSchemaDto)null);
            }
        }
        public async Task<List<ButtonSchemaDto>> GetSchemas(GetButtonSchemasQuery query, CancellationToken cancellationToken = default)
        {
            using (var db = DbFactory.CreateDbContext())
            {
                var schemas = db.ButtonSchema.AsNoTracking();
                // A null or empty list, or one that contains CommonStrings.ALL, leaves the query
                // unfiltered so every schema comes back; a list of "A" and "B" returns only
                // schemas A and B.
                if (query.ButtonSchemasRequested?.Length > 0 && !query.ButtonSchemasRequested.Contains(CommonStrings.ALL))
                {
                    schemas = schemas.Where(w => query.ButtonSchemasRequested.Contains(w.Id));
                }
                // The await stays inside the using block so the context is still open while the
                // rows are read.
                return Mapper.Map<List<ButtonSchemaDto>>(await schemas.ToListAsync());
            }
        }

    }
}
