/*
 * Lists the two kinds of button schema group, numbered 0 and 1.
 */
namespace miteRen.Device.Common
{
    public enum ButtonSchemaGroupType
    {
        Custom = 0,
        AutoFromGroup = 1,
    }
}
