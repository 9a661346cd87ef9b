/*
 * Whether an entry is new, edited or unchanged; New is 0.
 */
namespace miteRen.Common.Enumerations
{
    public enum ChangeStatus
    {
        New,
        Edited,
        NoChange
    }
}
