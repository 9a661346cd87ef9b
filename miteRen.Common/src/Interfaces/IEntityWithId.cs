/*
 * Gives entities a settable Id whose type comes from the type argument, such as int or Guid.
 */
namespace miteRen.Common.Interfaces;

public interface IEntityWithId<TId>
{
    TId Id { get; set; }
}
