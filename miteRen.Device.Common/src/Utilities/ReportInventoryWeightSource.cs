/*
 * Holds a list of ReportInventoryData rows; Inventories stays null until assigned.
 */
using System.Collections.Generic;
using miteRen.Device.Common.Model.Reporting;

namespace miteRen.Device.Common.Utilities {
    public class ReportInventoryWeightSource {
        public IList<ReportInventoryData> Inventories { get; set; }
    }
}
