/*
 * Output targets: Display, Print, PDF or None; Display is 0.
 */
namespace miteRen.Common.Enumerations
{
    public enum PrintOutputType
    {
        Display,
        Print,
        PDF,
        None
    }
}
