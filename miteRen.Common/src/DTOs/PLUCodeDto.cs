/*
 * Pairs a PLU code with an item code.
 */
namespace miteRen.Common.DTOs
{
    public class PLUCodeDto
    {
        public string PLUCode { get; set; } = string.Empty;
        public string ItemCode { get; set; } = string.Empty;
    }
}
