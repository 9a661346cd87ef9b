/*
 * An empty record that declares no members of its own.
 */
namespace miteRen.Core.Application.Client;

public record AssemblyRefType
{
}
