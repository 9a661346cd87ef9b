/*
 * One text line of receipt output content.
 */
namespace miteRen.Common.Models.Lannezo.Response
{
    public class OutputText
    {
        public string Text { get; set; } = string.Empty;
    }
}
