/*
 * Reads button schemas: GetSchema returns one schema for a query and GetSchemas returns a list,
 * and cancellation is optional for both.
 */
using miteRen.Core.Application.Client.Features.ButtonSchema.DTOs;
using miteRen.Core.Application.Client.Features.ButtonSchemas.Queries;

namespace miteRen.Core.Application.Client.Services;
public interface IButtonSchemaService
{

    Task<ButtonSchemaDto> GetSchema(GetButtonSchemaQuery query, CancellationToken cancellationToken = default);

    Task<List<ButtonSchemaDto>> GetSchemas(GetButtonSchemasQuery query, CancellationToken cancellationToken = default);
}
