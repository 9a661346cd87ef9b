/*
 * Lets a component hand out its data asynchronously as an untyped object.
 */
namespace miteRen.Common.Interfaces;

public interface IComponentDataProvider
{
    public Task<object> GetComponentData();
}
