/*
 * Single-use, inherited attribute for a property or field that carries category, code, localizer
 * and display settings. Every string setting starts empty rather than null.
 */
namespace miteRen.Device.Common.DataAnnotations
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class ReportItemFieldMetadataAttribute : Attribute
    {
        public string CategoryId { get; set; } = string.Empty;

        public string CodeId { get; set; } = string.Empty;

        public string DescriptionLocalizerField { get; set; } = string.Empty;

        public string LabelLocalizerField { get; set; } = string.Empty;

        public string CaptionLocalizerField { get; set; } = string.Empty;

        /// <summary>
        /// The only non-string setting; it is false whenever the attribute leaves it out.
        /// </summary>
        public bool LabelFromParameters { get; set; }

        public string DefaultDisplayFormat { get; set; } = "";

        public string DefaultDisplayAffix { get; set; } = "";
    }
}
