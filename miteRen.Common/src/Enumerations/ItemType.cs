/*
 * Three item kinds with values 0 to 2, unlike the letter codes in ItemTypeEnum.
 */
namespace miteRen.Common.Enumerations
{
    public enum ItemType
    {
        Item,
        Service,
        Compound
    }
}
