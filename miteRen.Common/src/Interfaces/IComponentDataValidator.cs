/*
 * Lets a component report asynchronously whether it is valid, as a boolean.
 */
namespace miteRen.Common.Interfaces;

public interface IComponentDataValidator
{
    public Task<bool> IsValid();

}
