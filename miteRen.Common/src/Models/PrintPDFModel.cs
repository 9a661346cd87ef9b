/*
 * Holds the bytes of a PDF with its file name, subject and title, each text defaulting to empty.
 */
namespace miteRen.Common.Models
{
    public class PrintPDFModel
    {
        public byte[] Data { get; set; }

        public string FileName { get; set; } = string.Empty;
        public string Subject { get; set; } = string.Empty;
        public string Title { get; set; } = string.Empty;
    }
}
