/*
 * Serves Telerik's string localizer indexer by forwarding each requested key to
 * TelerikCommonLocalizer.Get.
 */
using miteRen.Common.Localization.Services;
using Telerik.Blazor.Services;
using miteRen.Common.UI.Services.Localization;

namespace miteRen.Presentation.Client.Services
{
    public class TelerikLocalizer : ITelerikStringLocalizer
    {
        private TelerikCommonLocalizer Localizer { get; set; }

        public TelerikLocalizer(TelerikCommonLocalizer localizer)
        {
            Localizer = localizer;
        }

        public string this[string name]
        {
            get
            {
                return Localizer.Get(name);
            }
        }
    }
}
