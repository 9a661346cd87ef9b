/*
 * Carries a success flag, an error message that starts empty, and a list of delivery note print
 * copy updates that starts empty.
 */
using miteRen.Common.DTOs.Document.DeliveryNote;
using System.ComponentModel.DataAnnotations;

namespace miteRen.Common.Models
{
    public class SetPrintCopyDeliveryNoteResultModel
    {
        public bool IsSuccess { get; set; }
        public string ErrorMessage { get; set; } = string.Empty;
        public List<DeliveryNoteUpdatePrintCopyDto> DeliveryNotes { get; set; } = [];
    }
}
