/*
 * Its only member, JSON, is 1, so zero matches no name.
 */
namespace miteRen.Device.Common
{
    public enum LoaderType
    {
        JSON = 1,
    }
}
