using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Configuration;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.PlatformConfiguration.WindowsSpecific;
using Microsoft.Maui.Controls;
using Microsoft.Maui;
using miteRen.Common.Localization.Shared.Interfaces;
using miteRen.Common.Models;
using miteRen.Common.Helpers;

namespace miteRen.Presentation.Client.Helpers;

public static class WarmupHelper
{
    public static void Warmup (IServiceProvider serviceProvider)
    {
        Task.Run( async() =>
        {
            await using var scope = serviceProvider.CreateAsyncScope();
            var sp = scope.ServiceProvider;
            Device.Common.Interfaces.IPosReportProvider posReportProvider = sp.GetService<Device.Common.Interfaces.IPosReportProvider>();
            IZenmerexStringLocalizerFactory localizerFactory = sp.GetService<IZenmerexStringLocalizerFactory>();
            if (posReportProvider != null && localizerFactory != null)
            {
                _ = new Device.Common.Reporting.Reports.InvoiceReport(posReportProvider, localizerFactory, new Device.Common.Reporting.PosReportModel(), new Device.Common.Model.Reporting.ReportInvoiceData(), default);
#if WINDOWS 
                _ = new Device.Common.Reporting.Reports.InvoiceA4Report(posReportProvider, localizerFactory, new Device.Common.Reporting.PosReportModel(), new Device.Common.Model.Reporting.ReportInvoiceData(), default);
#endif
            }
            
        });
    }
}
