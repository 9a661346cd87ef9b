/*
 * Form state for adding document items: a list of collected items, one item being edited, and two
 * mode flags.
 */
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document;

namespace miteRen.Presentation.Client.Model
{
    public class DocumentVoucherAddModel<TItem> where TItem : DocumentItemDto
    {
        public List<TItem> Items { get; set; } = new List<TItem>();
        public ItemDto Item { get; set; } = new ItemDto();
        public bool UsageMode { get; set; }
        /// <summary>
        /// Nullable, so besides true and false it can also mean that no choice has been made.
        /// </summary>
        public bool? ManualEntry { get; set; }
    }
}
