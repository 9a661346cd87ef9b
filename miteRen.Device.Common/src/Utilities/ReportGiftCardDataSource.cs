/*
 * Holds a list of gift card report rows; GiftCards stays null until assigned.
 */
using System.Collections.Generic;
using miteRen.Device.Common.Model.Reporting;

namespace miteRen.Device.Common.Utilities {
    public class ReportGiftCardDataSource {
        public IList<ReportGiftCardData> GiftCards { get; set; }
    }
}
