/*
 * Holds a list of invoice report rows; Invoices stays null until assigned.
 */
using System.Collections.Generic;
using miteRen.Device.Common.Model.Reporting;

namespace miteRen.Device.Common.Utilities {
    public class ReportDataSource {
        public IList<ReportInvoiceData> Invoices { get; set; }
    }
}
