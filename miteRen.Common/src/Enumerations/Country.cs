/*
 * Seven countries in declared order, with Slovenia as 0, the default value.
 */
namespace miteRen.Common.Enumerations
{
    public enum Country
    {
        Slovenia,
        Croatia,
        BosniaHerzegovina,
        Montenegro,
        LT,
        Italy,
        Serbia
    }
}
