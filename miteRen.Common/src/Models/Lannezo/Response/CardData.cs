/*
 * Card entry mode and masked card number, both as text.
 */
namespace miteRen.Common.Models.Lannezo.Response
{
    public class CardData
    {
        public string EntryMode { get; set; } = string.Empty;
        public string MaskedPan { get; set; } = string.Empty;
    }
}
