/*
 * Holds delivery notes as a nullable enumerable or a nullable queryable, a selection list that
 * starts empty, and a separate Total.
 */
using miteRen.Common.DTOs.Document.DeliveryNote;

namespace miteRen.Common.Models;

public class DeliveryNoteListModel
{
    public IEnumerable<DeliveryNoteDto>? DeliveryNotesEnumerable { get; set; }
    public IQueryable<DeliveryNoteDto>? DeliveryNotesQueryable { get; set; }
    public IList<DeliveryNoteDto> SelectedItems { get; set; } = new List<DeliveryNoteDto>();
    public int Total { get; set; }
}
