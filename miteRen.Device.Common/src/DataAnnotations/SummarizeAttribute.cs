/*
 * Marker with no settings, allowed once per member and inherited.
 */
namespace miteRen.Device.Common.DataAnnotations
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class SummarizeAttribute : Attribute
    {
    }
}
