/*
 * Holds a list of delivery note report rows; DeliveryNotes stays null until assigned.
 */
using System.Collections.Generic;
using miteRen.Device.Common.Model.Reporting;

namespace miteRen.Device.Common.Utilities {
    public class ReportDeliveryNotesDataSource {
        public IList<ReportDeliveryNoteData> DeliveryNotes { get; set; }
    }
}
