/*
 * Length and character limits for a value. The lists start empty rather than null, and both
 * lengths default to 0.
 */
namespace miteRen.Device.Common.DataValidation
{
    public class DataConstraint
    {
        public int MinLength {  get; set; }
        public int MaxLength { get; set; }
        public List<int> ValidLengths { get; set; } = new List<int>();
        public string ValidChars { get; set; } = string.Empty;
    }
}
