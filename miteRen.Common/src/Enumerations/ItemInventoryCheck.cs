/*
 * Inventory check levels: None 0, Warn 1, Prevent 2.
 */
namespace miteRen.Common.Enumerations
{
    public enum ItemInventoryCheck
    {
        None = 0,
        Warn = 1,
        Prevent = 2
    }
}
