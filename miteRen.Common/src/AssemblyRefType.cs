namespace miteRen.Common;

/// <summary>
/// Empty record, usable only as a type marker for this assembly (MediatR and AutoMapper scan it).
/// </summary>
public record AssemblyRefType
{
}
