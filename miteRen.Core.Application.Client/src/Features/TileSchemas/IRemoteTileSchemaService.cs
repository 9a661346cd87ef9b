/*
 * Contract for saving and deleting tile schemas remotely. Each call returns a success flag and a
 * message, not a data result.
 */
namespace miteRen.Core.Application.Client.Features.TileSchemas;

public interface IRemoteTileSchemaService
{
    Task<(bool Success, string Message)> Save(SaveRemoteTileSchemaCommand command, CancellationToken cancellationToken = default);
    Task<(bool Success, string Message)> Delete(DeleteRemoteTileSchemaCommand command, CancellationToken cancellationToken = default);
}
