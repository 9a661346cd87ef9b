/*
 * Three container classes, each holding one list of report rows in a settable Reports property
 * that stays null until a caller assigns it.
 */
using System.Collections.Generic;
using miteRen.Common.DTOs.Register;

namespace miteRen.Device.Common.Utilities {
    public class RegisterReportDataSource {
        public IList<RegisterReportDataListDto> Reports { get; set; }
    }

    public class CashierReportDataSource {
        public IList<CashierReportData> Reports { get; set; }
    }

    public class EntryReportDataSource {
        public IList<EntryReportData> Reports { get; set; }
    }
}
