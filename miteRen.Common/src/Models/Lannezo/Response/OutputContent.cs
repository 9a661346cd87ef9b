/*
 * Receipt content: a format string and its text lines, starting as an empty list.
 */
namespace miteRen.Common.Models.Lannezo.Response
{
    public class OutputContent
    {
        public string OutputFormat { get; set; } = string.Empty;
        public List<OutputText> OutputText { get; set; } = new List<OutputText>();
    }
}
